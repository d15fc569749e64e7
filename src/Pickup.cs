/*
 * Turns an object into a collectable. When a collector sends Collected, it can first check that
 * the collector's hierarchy holds every required item and consume those items. It then awards
 * score, currency and a stat through the scene's ElvoniaTools, plays effects and may win the
 * level. The ready/dead state allows one collection until ElvoniaReset makes it ready again, and
 * Awake may deactivate the object at random according to chanceOfAppearing.
 */
using UnityEngine;
using System.Collections;

public class Pickup : MonoBehaviour
{
	public string objectID = string.Empty;
	public int score = 10;
    public bool winLevel;
    public int currency;
    public string[] itemsNeeded;
    public float chanceOfAppearing = 100f;
	public AudioClip collectSound;
	public Transform collectObject;
	public bool hideWhenCollect = true;
	private ElvoniaTools elvoniaTools;
	private Animator animator;
	private string state = "ready";
	private Vector3 startPos;

	void Awake()
	{
		elvoniaTools = FindObjectOfType(typeof(ElvoniaTools)) as ElvoniaTools;
		animator = GetComponentInChildren<Animator>();
		startPos = transform.position;
        
        // chanceOfAppearing works as a percentage. With 30, a roll of 45 hides the object; at 100
        // the roll can never exceed it, so the object always appears.
        float picker = Random.Range(0f, 100f);
        if (picker > chanceOfAppearing)
        {
            gameObject.SetActive(false);
        }
	}

	void ElvoniaReset()
	{
		state = "ready";
	}

	bool HasAllItems(GameObject collectedGO)
	{
        bool result = false;
        System.Collections.ArrayList foundChildren = new System.Collections.ArrayList();
		foreach (string item in itemsNeeded)
		{
			// Each missing item shows its name with underscores turned into spaces, so Gold_Key is
			// shown as Gold Key?.
			Transform resultTransform = FindChildNamed(collectedGO.transform, item);
            if (resultTransform != null)
            {
                foundChildren.Add(resultTransform);
            }
            else
            {
                elvoniaTools.ShowMessage(string.Empty + item.Replace("_", " ") + "?", collectedGO.transform.position);
            }
		}

        // Items are destroyed only when all of them were found, so a partial set stays with the
        // collector. An empty list counts as complete.
        if (foundChildren.Count == itemsNeeded.Length)
        {
            result = true;
            foreach (Transform resultTransform in foundChildren)
            {
                Destroy(resultTransform.gameObject);
            }
        }

        return result;
    }

	Transform FindChildNamed(Transform parent, string childName)
    {
        Transform result = null;
        // The search is depth-first: each child's subtree is searched before its next sibling, and
        // the first match found is returned.
        foreach (Transform T in parent)
        {
            if (T.name == childName) {
                result = T;
            } else {
                result = FindChildNamed(T, childName);
            }
            if (result != null)
                break;
        }

        return result;
    }

	void Collected(GameObject collectedGO)
	{
		if (state != "ready") return;

        if (itemsNeeded != null && !HasAllItems(collectedGO)) return;

		state = "dead";

		//show our score marker
		elvoniaTools.ShowScore(score, transform.position);

		//add  our score
		elvoniaTools.AddScore(score, null);

		//add our coins
		elvoniaTools.AddCurrency(currency);

		//collection sound
		elvoniaTools.PlaySound(collectSound);

		//log our achievement
		if (objectID != string.Empty) elvoniaTools.AddStat(objectID, 1);

		if (transform.parent) transform.parent.gameObject.SendMessage("ResetReward", SendMessageOptions.DontRequireReceiver);

		//do whatever we collect does
		if (collectObject)
		{
			Transform obj = Instantiate(collectObject, transform.position, transform.rotation) as Transform;
		}

		//this is the star we need so the level is beat
		if (winLevel)
		{
			elvoniaTools.LevelWon();
		}

		//get rid of this object if it will interfere with a reset
		if (hideWhenCollect)
		{
			gameObject.SetActive(false);
		}


	}

	public void RemoveCollectObject()
	{
		//stop spawning the collect object
		collectObject = null;
	}

}
