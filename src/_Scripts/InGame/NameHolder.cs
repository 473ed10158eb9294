/*
 * Looks up nameKey in the dialog dictionary of the Dict-tagged DialogContainer at Start, and again
 * whenever the language changes. The result is stored in retrievedName.
 */
using System.Collections.Generic;
using UnityEngine;

public class NameHolder : MonoBehaviour
{
    public int nameKey;

    internal string retrievedName;

    Dictionary<int, string> textStrings;
    private string retrievedText;

    private void Start()
    {
        GetStrings();
    }

    void OnEnable()
    {
        GameEvents.changedLanguage += GetStrings;
    }
    void OnDisable()
    {
        GameEvents.changedLanguage -= GetStrings;
    }
    
    void GetStrings()
    {
        textStrings = GameObject.FindGameObjectWithTag("Dict").GetComponent<DialogContainer>().dialog;
        // A missing key leaves retrievedText, and so retrievedName, null.
        textStrings.TryGetValue(nameKey, out retrievedText);
        retrievedName = retrievedText;
    }

}
