/*
 * Menu screens built on this base put focus on a chosen Selectable when shown: SetInitialFocus
 * selects initialFocus at once and again on the next frame through Timing.InvokeNextFrame, and
 * leaves the selection alone when initialFocus is unset.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public abstract class UIMenuScreenUGUI: UIScreenUGUI
{
    [SerializeField] private Selectable initialFocus;
    [SerializeField] private List<Selectable> ignoreFromAutoNavigation;
    protected List<Selectable> allButtons;


    protected override void Awake()
    {
        base.Awake();
        SetupNavigation();
    }

    private void SetupNavigation()
    {
    }

    private void SetButtonDirectionalNavigation(Selectable button, Selectable up = null, Selectable down = null, Selectable right = null, Selectable left = null)
    {
        Navigation nav = button.navigation;
        nav.selectOnDown = down;
        nav.selectOnUp = up;
        nav.selectOnLeft = left;
        nav.selectOnRight = right;
        button.navigation = nav;
    }

    protected override void SetInitialFocus()
    {
        initialFocus?.Select();

        // The repeat reapplies the choice if something else changes the selection later in the
        // same frame.
        Timing.InvokeNextFrame(() => 
        {
            initialFocus?.Select();
        });
    }

}
