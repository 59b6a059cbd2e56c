/*
 * Shows a modal loading popup reached through the static self. Show fills the title and
 * description and fades the popup in; Hide fades it out. Each returns early when the popup is
 * already in that state. While the popup is visible, the circles transform spins once every 7
 * seconds, in a loop started on OnWillShow and stopped on OnDidHide.
 */
using UnityEngine;
using TMPro;
using AE;

public class BuyPremiumPopUpLoadingScreen : MonoBehaviour 
{
    public TextMeshPro lb_title;
    public TextMeshPro lb_desc;
    public Transform circles;

    AEPopup pop;
    Tween anim;

    static public BuyPremiumPopUpLoadingScreen self { get; private set; }

    void Awake()
    {
        // The last instance to wake becomes self; OnDestroy clears it.
        self = this;

        pop = GetComponent<AEPopup>();
        pop.OnWillShow += () =>
        {
            anim = Tween.Create(circles, TweenParam.Rotation, 7f)
                        .Range(Vector3.zero, Vector3.forward * 360)
                        .WrapMode(TweenWrapMode.Loop);
            anim.Start();
        };
        pop.OnDidHide += () =>
        {
            if (anim != null)
            {
                anim.Stop();
                anim = null;
            }
        };
    }

    void OnDestroy()
    {
        self = null;
    }

    public void Show(string title, string desc)
    {
        if ( pop.Visible )
            return;

        lb_title.text = title;
        lb_desc.text = desc;

        pop.Show(AEPopup.AnimationMode.Fade);
    }

    public void Hide()
    {
        if ( !pop.Visible )
            return;

        pop.Hide(AEPopup.AnimationMode.Fade);
    }
}
