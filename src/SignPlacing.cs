/*
 * Holds the player's stock of left, right and turn-around signs and places them in build mode.
 * EnterBuildMode picks a sign type and turns on the BlueprintSign preview. Each left click where
 * the preview allows it spends one sign and instantiates the matching prefab under signsParent.
 * Pickup and Sign add to the counts, and LevelManager zeroes them between levels.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SignPlacing : MonoBehaviour
{
    public int signIndex;
    public bool placing;
    public GameObject turnLeft;
    public GameObject turnRight;
    public GameObject turnAround;
    public BlueprintSign blueprintSign;
    public Transform signsParent;
    [SerializeField] private int initialLeftSignCnt;
    [SerializeField] private int initialRightSignCnt;
    [SerializeField] private int initialOppositeSignCnt;
    /// <summary>
    /// Keyed by turn type, with each count shown in signCountUI in the same order as signIndex: 0
    /// left, 1 right, 2 opposite.
    /// </summary>
    public Dictionary<Player.DirectionRelative, int> signCount;
    public TextMeshProUGUI[] signCountUI;
    [SerializeField] private AudioSource placeSound;

    void Awake()
    {
        // Built in Awake so the dictionary exists before Pickup and Sign find this object in their
        // Start and later write to it.
        signCount = new Dictionary<Player.DirectionRelative, int>()
        {
            { Player.DirectionRelative.LEFT, initialLeftSignCnt },
            { Player.DirectionRelative.RIGHT, initialRightSignCnt },
            { Player.DirectionRelative.OPPOSITE, initialOppositeSignCnt }
        };

        // The serialized placeSound is replaced by the AudioSource on this same object.
        placeSound = GetComponent<AudioSource>();
    }

    void Update()
    {
        blueprintSign.gameObject.SetActive(placing);

        signCountUI[0].text = signCount[Player.DirectionRelative.LEFT].ToString();
        signCountUI[1].text = signCount[Player.DirectionRelative.RIGHT].ToString();
        signCountUI[2].text = signCount[Player.DirectionRelative.OPPOSITE].ToString();

        if (placing)
        {
            if (Input.GetButtonDown("Fire1") && blueprintSign.canPlace)
            {
                switch (signIndex)
                {
                    case 0:
                        // A click with no stock left for the chosen type places nothing and keeps
                        // build mode on.
                        if (signCount[Player.DirectionRelative.LEFT] > 0)
                        {
                            placeSound.Play();
                            Instantiate(turnLeft, blueprintSign.placePos, Quaternion.identity, signsParent);
                            signCount[Player.DirectionRelative.LEFT]--;
                        }
                        break;
                    case 1:
                        if (signCount[Player.DirectionRelative.RIGHT] > 0)
                        {
                            placeSound.Play();
                            Instantiate(turnRight, blueprintSign.placePos, Quaternion.identity, signsParent);
                            signCount[Player.DirectionRelative.RIGHT]--;
                        }
                        break;
                    case 2:
                        if (signCount[Player.DirectionRelative.OPPOSITE] > 0)
                        {
                            placeSound.Play();
                            Instantiate(turnAround, blueprintSign.placePos, Quaternion.identity, signsParent);
                            signCount[Player.DirectionRelative.OPPOSITE]--;
                        }
                        break;
                    default:
                        break;
                }
            }
            // Escape leaves build mode, and the same press also starts LevelManager's hold-to-quit
            // timer.
            if (Input.GetKeyDown(KeyCode.Escape))
                placing = false;
        }
    }
    public void EnterBuildMode(int index)
    {
        placing = true;
        signIndex = index;
    }
}
