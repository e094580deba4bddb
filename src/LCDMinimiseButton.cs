using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Title bar button of an LCD window: it folds the window down to its title bar and back. The pixel
/// surface, the menu row and the registered body objects (such as the border and the resize grip)
/// are hidden while it is minimised.
/// </summary>
[RequireComponent(typeof(Button))]
public class LCDMinimiseButton : MonoBehaviour
{
    private readonly List<GameObject> bodyObjects = new List<GameObject>();

    public bool IsMinimised { get; private set; }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(Toggle);
    }

    public void RegisterBodyObject(GameObject body)
    {
        if (!bodyObjects.Contains(body)) bodyObjects.Add(body);
        body.SetActive(!IsMinimised);
    }

    private void Toggle()
    {
        IsMinimised = !IsMinimised;

        foreach (GameObject body in bodyObjects)
        {
            if (body != null) body.SetActive(!IsMinimised);
        }

        // The pixel surface is the window's own image; the menu row comes back only if it has labels.
        LCDCanvasTest lcd = GetComponentInParent<LCDCanvasTest>();
        if (lcd == null) return;
        RawImage surface = lcd.GetComponent<RawImage>();
        if (surface != null) surface.enabled = !IsMinimised;
        Transform menuRow = lcd.transform.Find("Buttons");
        if (menuRow != null) menuRow.gameObject.SetActive(!IsMinimised && lcd.HasMenu);
    }
}
