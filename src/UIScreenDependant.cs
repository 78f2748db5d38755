/*
 * Enlarges a UI element on physically small screens. Awake computes the screen diagonal in inches
 * from the starting resolution and the reported DPI. When that is at most Inches, it scales the
 * label text and the transform, and a coroutine scales the control position after a frame and then
 * fires onPositionCalculated. The rich text font size is applied in Start from the size captured
 * in Awake.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIScreenDependant : MonoBehaviour {
    public Action onPositionCalculated;
    public float Multiplier = 1.0f;
    public float FontMultiplier = 1.0f;       
    public float Inches;
    public float ControlPositionMultiplierX = 1.0f;
    public float ControlPositionMultiplierY = 1.0f;

    [HideInInspector]
    public bool IsResizing = false;

    dfControl control;
    dfLabel label;
    dfRichTextLabel richLabel;
    float startFontSize;

    double localInches;

    void Awake() {
        control = gameObject.GetComponent<dfControl>();
        label = gameObject.GetComponent<dfLabel>();
        richLabel = gameObject.GetComponent<dfRichTextLabel>();

        if(richLabel) {
            startFontSize = richLabel.FontSize;
        }

        double distance = Math.Pow(Math.Pow(QualityManager.StartScreenWidth, 2) + Math.Pow(QualityManager.StartScreenHeight, 2), 0.5);
        // Example: 1920x1080 gives a diagonal of about 2203 pixels, which at 440 dpi is about 5
        // inches. A DPI of 0 yields infinity, so no resizing happens.
        localInches = distance  / Screen.dpi ;

        // An Inches value of 0 or less turns the resizing off.
        if(localInches <= Inches && Inches > 0) {
            IsResizing = true;
            if(label) {
                label.TextScale *= FontMultiplier;
                label.PerformLayout();
            }

            Vector3 newScale = transform.localScale * Multiplier;

            gameObject.transform.localScale = newScale;
            StartCoroutine(CalculatePosition());
        }
    }

    void Start() {
        if(localInches <= Inches && Inches > 0 && richLabel) {
            // The cast truncates, so 15 * 1.5 = 22.5 becomes a font size of 22.
            richLabel.FontSize = (int)(startFontSize * FontMultiplier);
            richLabel.PerformLayout();
        }
    }

    IEnumerator CalculatePosition() {
        yield return new WaitForEndOfFrame();

        if(control) {
            // Runs one frame after Awake so the position is scaled after the first layout has set
            // it.
            control.Position = new Vector3(control.Position.x * ControlPositionMultiplierX, control.Position.y * ControlPositionMultiplierY, control.Position.z);
            control.PerformLayout();
        }

        yield return new WaitForEndOfFrame();

        if(onPositionCalculated != null) {
            onPositionCalculated();
        }
    }
}
