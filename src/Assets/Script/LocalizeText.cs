/*
 * On Awake, sets the UILabel on this object to the game text keyed by the object's name; nothing
 * changes if either is null.
 */
using UnityEngine;

public class LocalizeText : MonoBehaviour {
    // Use this for initialization
    void Awake () {
        updateLocalizeText();
    }

    private void updateLocalizeText()
    {
        string gameTextStr = DataManager.GetGameText(gameObject.name);
        UILabel textLabel = gameObject.transform.GetComponent<UILabel>();

        if (textLabel != null && gameTextStr != null)
        {
            textLabel.text = gameTextStr;
        }
    }
}
