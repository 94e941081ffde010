/*
 * Each frame, starts its Ink story on the dialogue manager whenever no dialogue is playing, and
 * stops restarting it once the next button has been shown at the end of a dialogue.
 */
using UnityEngine;


public class DialogueTrigger : MonoBehaviour
{
    [SerializeField] private TextAsset inkJSON;
    [SerializeField] private GameObject nextButton;

    // Update is called once per frame
    void Update()
    {
        if (nextButton.activeInHierarchy)
        {
            Debug.Log("dialogue over");
        }

        else
        {
            if (!DialogueManagementInk.GetInstance().dialogueIsPlaying)
            {
                DialogueManagementInk.GetInstance().EnterDialogueMode(inkJSON);
            }

        }
        
        
    }
}
