/*
 * Loads one master product for editing when the route carries an Id, or starts a blank one when it
 * doesn't, and saves it through the client service. OnParametersSet rebuilds the breadcrumbs and
 * OnParametersSetAsync reloads the product each time the route parameters change. HandleSubmit
 * picks create or update by the same Id check.
 */
using PelriRa.Client.Services.ClientMasterProductService;
using PelriRa.Shared.Models.MasterProduct;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Pages.MasterProduct;

[Authorize(Roles = "POWERUSER")]
[Route("/single-product")]
[Route("/single-product/{id:int}")]
public partial class SingleMasterProduct : ComponentBase
{
    [Inject] IClientMasterProductService ClientMasterProductService { get; set; }
    [Inject] NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// Replaced wholesale on every parameter change, so edits not yet submitted are dropped when
    /// the route Id changes.
    /// </summary>
    private PelriRa.Shared.Models.MasterProduct.MasterProduct singleProduct = new PelriRa.Shared.Models.MasterProduct.MasterProduct();
    private bool loadingProgress = true;
    private List<BreadcrumbItem> _items = new List<BreadcrumbItem>();
    public bool isLoading = false;

    [Parameter]
    public int? Id { get; set; }

    /// <summary>
    /// Runs on every parameter change, before OnParametersSetAsync, so the breadcrumbs follow the
    /// route's Id when the component is reused for another product or for a new one.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (Id.HasValue)
        {
            _items = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Products", href: "#", disabled: true),
            new BreadcrumbItem("Manage", href: "/all-products", disabled: false),
            new BreadcrumbItem($"{Id.ToString()}", href: "#", disabled: true),
        };
        }
        else
        {
            _items = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Products", href: "#", disabled: true),
            new BreadcrumbItem("Add Product", href: "/single-product", disabled: false),
        };
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        // Set again on each parameter change because the component can be reused for another Id
        // after the first load.
        loadingProgress = true;
        if (!Id.HasValue)
        {
            singleProduct = new PelriRa.Shared.Models.MasterProduct.MasterProduct();
        }
        else
        {
            // If this call throws, loadingProgress stays true and singleProduct keeps its previous
            // value.
            singleProduct = await ClientMasterProductService.GetSingleMasterProduct(Id.Value);
        }
        loadingProgress = false;
    }

    private async Task HandleSubmit()
    {
        // For example, /single-product creates a new product and /single-product/5 updates the
        // loaded one.
        if (!Id.HasValue)
        {
            loadingProgress = true;
            isLoading = true;
            await ClientMasterProductService.CreateMasterProduct(singleProduct);
            // The flags are cleared only after the await completes, so a failed save leaves both
            // set.
            loadingProgress = false;
            isLoading = false;
        }
        else
        {
            loadingProgress = true;
            isLoading = true;
            await ClientMasterProductService.UpdateMasterProduct(singleProduct);
            loadingProgress = false;
            isLoading = false;
        }
    }

    public void BackNavigation()
    {
        // With forceLoad false the navigation stays client-side and does not reload the app.
        NavigationManager.NavigateTo("/all-products", forceLoad: false);
    }
}
