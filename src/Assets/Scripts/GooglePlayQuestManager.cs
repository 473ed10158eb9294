/*
 * Only holds an inspector reference to a QuestCompletionListener and has no behaviour of its own.
 */
using UnityEngine;

public class GooglePlayQuestManager : MonoBehaviour {

    public QuestCompletionListener qcl;

}
