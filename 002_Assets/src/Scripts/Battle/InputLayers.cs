// The input layers of Input2D, for code that switches all input on or off (the console, skill performing).
public static class InputLayers
{
    public static void Push(string name)
    {
        Input2D.Instance.Push(name);
    }

    public static void PopAll()
    {
        Input2D.Instance.PopAll();
    }

    public static void setLayerActivity(int index, bool active)
    {
        Input2D.Instance.setLayerActivity(index, active);
    }

    public static void activateLayers()
    {
        for (int i = 0; i < Input2D.Instance.LayerCount; i++)
            Input2D.Instance.setLayerActivity(i, true);
    }

    public static void deactivateLayers()
    {
        for (int i = 0; i < Input2D.Instance.LayerCount; i++)
            Input2D.Instance.setLayerActivity(i, false);
    }
}
