namespace PelriRa.Client.Components.ButtonContainer
{
    public partial class ApproveButton
    {
    }
}
