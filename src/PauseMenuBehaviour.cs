/*
 * Runs the pause menu. Escape opens it; Escape or a click outside the panel closes it and saves
 * the game, and a visible credits panel is dismissed first. The open flag is set only at the end
 * of the frame, so the key press that opens the menu is not also read as a close in the same
 * Update. Player movement is frozen while the menu is open and restored after a short delay unless
 * the confirm dialogue is showing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenuBehaviour : MonoBehaviour
{
    public bool isOpen = false;
    [HideInInspector]
    public GameObject openButton;
    public GameObject menu;
    public static PauseMenuBehaviour instance;

    private RectTransform rectTransform;

    public CanvasScaler canvasScaler;
    public GameObject credits;
    public GameObject restartWithProgress;

    void Awake()
    {
        instance = this;
        // The object starts out inactive.
        openButton = this.gameObject;
        rectTransform = menu.GetComponent<RectTransform>();
        gameObject.SetActive(false);
    }

    private void Start()
    {
        // A larger text size gives a smaller reference width: textSize 0 gives 800 and textSize 1
        // gives 550.
        canvasScaler.referenceResolution = new Vector2(800-(250*PlayerManager.instance.saveGameInfo.textSize), canvasScaler.referenceResolution.y);
    }

    bool pressedMouse = false;
    public bool mouseIsOverMenu = false;
    void Update()
    {
        if (isOpen)
        {
            // With the credits shown, a click outside only hides the credits and leaves the menu
            // open.
            if (Input.GetMouseButtonDown(0) && credits.activeSelf == true && mouseIsOverMenu == false)
            {
                credits.SetActive(false);
                return;
            }

            if (Input.GetMouseButtonDown(0) && mouseIsOverMenu==false)
            {
                Close(saveGame: true);
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Close(saveGame: true);
            }
        }

        else if (!isOpen && Input.GetKeyDown(KeyCode.Escape))
        {
            Open();
        }
    }

    public void OnPointerEnter()
    {
        mouseIsOverMenu = true;
        pressedMouse = false;
    }

    
    public void OnPointerExit()
    {
        mouseIsOverMenu = false;
    }

    public void Open()
    {
        // The menu won't open over the confirm dialogue, the dictionary, signs or the save-game
        // menu.
        if (isOpen || ConfirmDialogueBehaviour.instance.open || DictionaryMenuBehaviour.instance.isOpen || SignsBehaviour.instance.isOpen || SaveGameMenuBehaviour.instance.isOpen)
        {
            return;
        }

        LeanTween.cancel(gameObject);

        StartCoroutine(MenuIsOpen());

        menu.gameObject.SetActive(true);
        AudioManagerBehaviour.instance.PlayUiSound("click");
        PlayerMovement.instance.canMove = false;
        PlayerMovement.instance.Stop();
    }

    /// <summary>
    /// If the credits are open, closing only hides them and returns, so no save happens in that
    /// case.
    /// </summary>
    public void Close(bool saveGame=false)
    {
        if (credits.activeInHierarchy)
        {
            credits.SetActive(false);
            return;
        }

        DictionaryMenuBehaviour.instance.dictionary.SetActive(false);
        DictionaryMenuBehaviour.instance.isOpen = false;

        LeanTween.cancel(gameObject);
        isOpen = false;
        AudioManagerBehaviour.instance.PlayUiSound("click");
        menu.SetActive(false);
        // While the confirm dialogue is active the player stays frozen; otherwise movement returns
        // after 0.1 s and then the end of a frame.
        if (!ConfirmDialogueBehaviour.instance.gameObject.activeInHierarchy)
        {
            LeanTween.delayedCall(0.1f, () =>
            {
                StartCoroutine(LetPlayerMove());
            });
        }

        else
        {
            PlayerMovement.instance.canMove = false;
        }

        if (saveGame)
        {
            PlayerManager.instance.SaveGame();
        }
    }

    IEnumerator LetPlayerMove()
    {
        yield return new WaitForEndOfFrame();
        PlayerMovement.instance.canMove = true;
    }

    IEnumerator MenuIsOpen()
    {
        yield return new WaitForEndOfFrame();
        isOpen = true;
    }
}
