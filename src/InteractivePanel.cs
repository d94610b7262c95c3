/*
 * Consumes each pointer click that reaches this panel by marking the event data as used, so code
 * that checks the used flag afterwards treats the click as handled.
 */
using FennoDor.Core.GameUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InteractivePanel : MonoBehaviour, IPointerClickHandler {
    private Image ui;

    private void Start() {
        if (GameUIManager.Instance == null)
            return;
    }

    // Update is called once per frame
    private void Update() {
    }

    private void Awake() {
        ui = GetComponent<Image>();
    }

    public void OnPointerClick(PointerEventData data) {
        data.Use();
    }

    public void OnPointerDownDelegate(PointerEventData data) {
    }
}
