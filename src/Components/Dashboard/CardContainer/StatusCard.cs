using PelriRa.Client.Components.Dashboard.CardContainer.Franchiser;

namespace PelriRa.Client.Components.Dashboard.CardContainer
{
    /// <summary>
    /// A dashboard card with a period total and its rise, fall or no-change badge (Title, Date,
    /// Icon, Value). It is the FSalesCard card; given no OnClick, it shows no view button.
    /// </summary>
    public class StatusCard : FSalesCard
    {
    }
}
