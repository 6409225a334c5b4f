/*
 * Splash screen relying only on base show behaviour, registering no callbacks.
 */
using UnityEngine;
using TMPro;
using GamedevHelpers;
using UnityEngine.UI;
using DG.Tweening;

public class SplashScreenUGUI : UIMenuScreenUGUI
{
    public override void RegisterCallbacks()
    {
        
    }
    
    public override void OnShow()
    {
        base.OnShow();
        
    }
}
