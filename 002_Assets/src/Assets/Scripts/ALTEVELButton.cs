namespace ALTEVEL
{
    // The ALTEVEL screens (level-up rewards, purchase confirmation) use the same button and callbacks as the AE ones.
    public class Button : AE.Button
    {
    }

    public delegate void voidEmpty();
    public delegate void voidBool(bool value);
}
