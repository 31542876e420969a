/*
 * Raises a serializable int event when the pointer enters this UI element, passing its sibling
 * index so one listener can tell which sibling was hovered.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public class Hover : UnityEvent<int> { }

public class ButtonHoverHandler : MonoBehaviour, IPointerEnterHandler
{
    public Hover onHover;

    private void Awake()
    {
        if (onHover == null)
            onHover = new Hover();
    }

    public void OnPointerEnter(PointerEventData pointerEventData)
    {
        onHover.Invoke(transform.GetSiblingIndex());
    }

}
