/*
 * Registers itself with PlayerManager on Start. When Init runs, it enables the "FirstPlaythrough"
 * or the "Subsequent" child according to the saved first-playthrough flag, and does nothing unless
 * both children exist.
 */
using UnityEngine;

public class PlaythroughVariationBehaviour : MonoBehaviour
{
    private void Start()
    {
        PlayerManager.instance.playthroughVariations.Add(this);
    }

    public void Init()
    {
        Transform first = transform.Find("FirstPlaythrough");
        Transform subsequent = transform.Find("Subsequent");

        if (first == null || subsequent == null)
            return;

        if(PlayerManager.instance.saveGameInfo.isFirstPlayThrough)
        {
            first.gameObject.SetActive(true);
            subsequent.gameObject.SetActive(false);
        }
        else
        {
            first.gameObject.SetActive(false);
            subsequent.gameObject.SetActive(true);
        }
    }
}
