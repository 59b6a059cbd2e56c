public partial class GoogleAnaliticsComponent
{
    // event categories and labels that the screens send
    public enum EventCategories
    {
        currency_gems,
        service_stamina,
    }
}
