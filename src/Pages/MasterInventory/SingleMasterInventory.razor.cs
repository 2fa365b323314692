/*
 * Lets a user in the POWERUSER role edit the inventory record of one master product, reached with
 * or without an Id in the route. On initialisation it builds breadcrumbs and asks the service for
 * all master products, and on each parameter set it fetches the product for the Id and keeps its
 * MasterInventory. HandleSubmit sends that inventory to UpdateMasterInventory, and BackNavigation
 * returns to the inventory list. The flags bracket each service call so the markup can show
 * progress.
 */
using PelriRa.Client.Services.ClientMasterProductService;
using PelriRa.Shared.Models.MasterProduct;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace PelriRa.Client.Pages.MasterInventory
{
    [Authorize(Roles = "POWERUSER")]
    [Route("/single-inventory")]
    [Route("/single-inventory/{Id:int}")]
    public partial class SingleMasterInventory
    {
        [Inject] private IClientMasterProductService ClientMasterProductService { get; set; } = default!;
        [Inject] private NavigationManager NavigationManager { get; set; } = default!;
        [Parameter] public int? Id { get; set; }

        private bool loadingProgress = true;
        private PelriRa.Shared.Models.MasterProduct.MasterProduct singleProduct = new();
        private PelriRa.Shared.Models.MasterProduct.MasterInventory singleInventory = new();
        public bool isLoading;

        /// <summary>
        /// Stays empty when no Id is routed, so only the Id route gets a trail; for Id 7 the last
        /// crumb reads "7".
        /// </summary>
        private List<BreadcrumbItem> _items = new List<BreadcrumbItem>();
        protected override async Task OnInitializedAsync()
        {
            if (Id != null)
            {
                _items = new List<BreadcrumbItem>
                {
                    new BreadcrumbItem("Inventory", href: "#", disabled: true),
                    new BreadcrumbItem("Manage", href: "/all-inventories", disabled: false),
                    new BreadcrumbItem($"{Id}", href: "#", disabled: true)
                };
            }

            loadingProgress = true;
            await ClientMasterProductService.GetAllMasterProducts();
            loadingProgress = false;

        }

        /// <summary>
        /// Runs after initialisation and again whenever Id changes, reloading the record each time.
        /// Without an Id there is no record to load, and the form shows empty fields.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            loadingProgress = true;
            if (Id.HasValue)
            {
                singleProduct = await ClientMasterProductService.GetSingleMasterProduct(Id.Value);
                // Replaces the empty instance from the field initialiser, so a later submit sends
                // the loaded record instead.
                singleInventory = singleProduct.MasterInventory;
            }
            loadingProgress = false;

        }



        private async Task HandleSubmit()
        {
            // Both flags are raised before the awaited update and lowered after it, so they read
            // true while it runs.
            loadingProgress = true;
            isLoading = true;
            await ClientMasterProductService.UpdateMasterInventory(singleInventory);
            loadingProgress = false;
            isLoading = false;

        }

        public void BackNavigation()
        {
            NavigationManager.NavigateTo("/all-inventories");
        }
    }
}
