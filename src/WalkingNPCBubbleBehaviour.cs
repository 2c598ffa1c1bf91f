using UnityEngine;

/// <summary>
/// The thought bubble of a creature: clicking it stops the creature until the next click elsewhere.
/// </summary>
public class WalkingNPCBubbleBehaviour : MonoBehaviour
{
    void OnMouseUpAsButton()
    {
        transform.parent.GetComponent<NPCMovement>().navMeshAgent.Stop();
        NPCMovementManager.instance.currentStoppedNPC = this;
    }

    public void Continue()
    {
        transform.parent.GetComponent<NPCMovement>().navMeshAgent.Resume();
        gameObject.SetActive(false);
        NPCMovementManager.instance.currentStoppedNPC = null;
    }
}
