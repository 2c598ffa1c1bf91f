/*
 * Makes a scene object clickable for a vocabulary popup. Awake notes whether a base scene exists
 * and trims a numbered suffix from the name. Start skips sea objects and words already learned;
 * otherwise it gathers the object's outlinable renderers and their shared materials into
 * PopUpObject and registers with it. Hovering shows the hand cursor when a translation exists and
 * no menu is open. Clicking opens the broken-bridge popup, adds a sign, or pops the word or
 * emotion, and movement stays blocked until the popup closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopUpBehaviour : MonoBehaviour {
    public Vector2 hotSpot = Vector2.zero;
    private CursorMode cursorMode = CursorMode.Auto;
    private bool noBaseScene;
    public bool isBusStop;
    public bool isBrokenBridge;

    private bool hasTranslation = true;
    public bool isEmotion;
    public bool isSign;
    public GameObject signPrefab;
    public string emotion;

    public List<MeshRenderer> meshes = new List<MeshRenderer>();

    private void Awake() {
        if (BaseSceneBehaviour.instance == null)
            noBaseScene = true;
        // Removes the last four characters, then TrimEnd with an empty array trims whitespace.
        // "tree (1)" becomes "tree", and "tree (12)" becomes "tree " and then "tree".
        if(name.EndsWith(")")) {
            name = name.Substring( 0, name.Length - 4 ).TrimEnd( new char[ ] { } );
        }
    }

    void Start() {
        if (name.Contains("sea"))
            return;
        if(PlayerManager.instance.saveGameInfo.vocabOriginal.Contains(name)) {
            return;
        }
        // Translated vocabulary is only skipped when the player is learning English.
        if (PlayerManager.instance.saveGameInfo.learningEnglish && PlayerManager.instance.saveGameInfo.vocabTranslated.Contains(name)) {
            return;
        }

        MeshRenderer[] temp = GetComponents<MeshRenderer>();
        MeshRenderer[] children = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer m in temp)
        {
            meshes.Add(m);
        }
        foreach(MeshRenderer m in children)
        {
            // The search of the children also returns the object's own renderers.
            if (!meshes.Contains(m))
                meshes.Add(m);
        }

        List<MeshRenderer> toRemove = new List<MeshRenderer>();
        for (int i = 0; i < meshes.Count; i++) {
            // Renderers whose name starts with DONTOUTLINE are left out of the outlined meshes.
            if (meshes[i].name.StartsWith("DONTOUTLINE")) {
                toRemove.Add(meshes[i]);
            }
        }
        foreach (MeshRenderer m in toRemove) {
            meshes.Remove(m);
        }

        foreach (MeshRenderer m in meshes)
        {
            Material[] materials = m.sharedMaterials;
            foreach(Material mat in materials)
            {
                // Each shared material is stored once in PopUpObject, whichever object first
                // registers it.
                if (!PopUpObject.instance.originalMaterials.Contains(mat))
                    PopUpObject.instance.originalMaterials.Add(mat);
            }
        }

        PopUpObject.instance.popUpBehaviours.Add(this);
    }

    void OnMouseEnter() {
        if (noBaseScene)
            return;

        // doesn't really make sense to call this method
        if (PlayerMovement.instance.canMove == false)
            return;

        // use the hand cursor
        // use custom hand cursor only when not in conversation/ encounter
        if (SignsBehaviour.instance.isOpen || ConfirmDialogueBehaviour.instance.open || PauseMenuBehaviour.instance.isOpen || DictionaryMenuBehaviour.instance.isOpen || SaveGameMenuBehaviour.instance.isOpen) {
            return; // no cursor change when object is already selected or nothing selectable
        }

        if (isEmotion) {
            Debug.Log("entered emotion");
            // Emotions are looked up by their emotion key. Other objects, except bridges and
            // signs, are looked up by their trimmed name. hasTranslation is only ever set to false
            // here, and a false value stops a click from opening a popup.
            if (!LocalizationManager.instance.HasTranslation(emotion, true))
            {
                hasTranslation = false;
                return;
            }
        }
        else if(!isBrokenBridge && !isSign && !LocalizationManager.instance.HasTranslation(name, true))
        {
            hasTranslation = false;
            return;
        }
           

        Cursor.SetCursor(BaseSceneBehaviour.instance.selectedTexture, hotSpot, cursorMode);
    }

    void OnMouseExit() {
        if (noBaseScene)
            return;

        // use the normal cursor
        Cursor.SetCursor(BaseSceneBehaviour.instance.normalTexture, hotSpot, cursorMode);
    }

    private void OnMouseUpAsButton() {
        if (noBaseScene)
            return;

        // Clicks are ignored while the player can't move, PopUpObject refuses to pop, or a popup
        // is already showing.
        if (!PlayerMovement.instance.canMove || !PopUpObject.instance.canPop || PlayerMovement.instance.showingPopUp) // doesn't really make sense to call this method
            return;

        if (isBrokenBridge) {
            GateProgressBehaviour.instance.DisplayBrokenBridgePopUp();
            return;
        }

        if (hasTranslation) {
            // Marks the popup as open and freezes movement. PlayerMovement.Update closes it on a
            // click, Return or Escape.
            PlayerMovement.instance.showingPopUp = true;
            PlayerMovement.instance.canMove = false;
            if(isSign) {
                SignsBehaviour.instance.AddSign(signPrefab);
                // A sign is added to the sign collection, and the object is then hidden.
                gameObject.SetActive(false);
                return;
            }
            if (isEmotion) {
                PopUpObject.instance.Pop(emotion, gameObject, isBusStop, false, true);
            } else {
                PopUpObject.instance.Pop(name, gameObject, isBusStop, false, false);
            }
        }
    }
}
