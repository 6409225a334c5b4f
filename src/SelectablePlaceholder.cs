/*
 * Redirects selection: when this object is selected, it hands selection to a configured target on
 * the next frame. The delay is needed because the event system rejects a new SetSelectedGameObject
 * while a selection is still being processed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class SelectablePlaceholder : MonoBehaviour, ISelectHandler
{
    private Selectable selectable;
    [SerializeField]
    private Selectable targetSelectable;

    private void Awake()
    {
        selectable = GetComponent<Selectable>();
    }

    private void Start()
    {
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (targetSelectable != null)
        {
            Timing.InvokeNextFrame(() =>
            {
                SelectTarget();
            });
        }
    }

    private void SelectTarget()
    {
        // Checked again because the target may have been cleared during the one-frame wait.
        if (targetSelectable != null)
            EventSystem.current.SetSelectedGameObject(targetSelectable.gameObject);
    }
}
