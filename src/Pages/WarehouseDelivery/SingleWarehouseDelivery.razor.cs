/*
 * Blazor page for recording one warehouse delivery, restricted to two roles and reachable with or
 * without an integer id in the route. On initialization it loads the master products, builds an
 * id-to-name map from them and sets up the breadcrumb trail. The receipt and proof files are
 * stored in fields by their change handlers, and HandleSubmit reads them later. HandleSubmit
 * validates the item quantities, the person in charge, the item count and both files, then uploads
 * the proof and the receipt. It copies the returned URLs and the item list onto the delivery DTO
 * and sends it to the warehouse service.
 */
using PelriRa.Client.Services.ClientBlobStorageService;
using PelriRa.Client.Services.ClientMasterProductService;
using PelriRa.Client.Services.ClientWarehouseService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.WarehouseDTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;

namespace PelriRa.Client.Pages.WarehouseDelivery
{
    using PelriRa.Shared.Models.MasterProduct;

    [Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN")]
    [Route("/single-ware-delivery")]
    [Route("/single-ware-delivery/{id:int}")]
    public partial class SingleWarehouseDelivery
    {
        [Inject] private ModifiedSnackBar? ModifiedSnackBar { get; set; }
        [Inject] private IClientBlobStorageService? ClientBlobStorageService { get; set; }
        [Inject] private IClientMasterProductService? ClientMasterProductService { get; set; }
        [Inject] private IClientWarehouseService? ClientWarehouseService { get; set; }
        [Inject] private NavigationManager? NavigationManager { get; set; }
        
        private WarehouseDeliveryDTO warehouseDelivery = new WarehouseDeliveryDTO();
        private List<MasterProduct> MasterProductList = new();
        private List<WarehouseDeliveryItemDTO> DeliveryList = new List<WarehouseDeliveryItemDTO>();
        private MasterProduct MasterProduct = new MasterProduct();
        /// <summary>
        /// Maps each master product Id to its Name; HandleSubmit searches it in reverse to turn a
        /// name back into an id.
        /// </summary>
        private Dictionary<int, string> productNames = new Dictionary<int, string>();
        private bool loadingProgress = true;
        private List<BreadcrumbItem> _items = new List<BreadcrumbItem>();

        [Parameter]
        public int? Id { get; set; }

        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            // The call fills the service's own masterProducts list rather than returning data, so
            // that list is read only after the await.
            await ClientMasterProductService!.GetAllMasterProducts();
            MasterProductList = ClientMasterProductService.masterProducts;

            foreach (var p in ClientMasterProductService.masterProducts)
            {
                // The indexer is used instead of Add, so a repeated Id overwrites the earlier name
                // instead of throwing.
                productNames[p.Id] = p.Name;
            }

            _items = new List<BreadcrumbItem>()
            {
                new BreadcrumbItem("Warehouse", href: "#",disabled: true),
                new BreadcrumbItem("Add Delivery", href: "/single-ware-delivery",disabled:false)
            };

            loadingProgress = false;
        }
        
        public bool isLoading = false;
        public IBrowserFile? FileDataReceipt;
        public void OnFileDataChangedReceipt(IBrowserFile fileData)
        {
            FileDataReceipt = fileData;
        }
        public IBrowserFile? FileDataProof;
        public void OnFileDataChangedProof(IBrowserFile fileData)
        {
            FileDataProof = fileData;
        }
        private async Task HandleSubmit()
        {
            loadingProgress = true;
            isLoading = true;

            var productNamesList = MasterProductList.Select(p => p.Name).ToList();
            foreach (var productName in productNamesList)
            {
                // FirstOrDefault on the dictionary yields a default pair with Key 0 when no name
                // matches, which the next check skips. With two products sharing a name, such as
                // {1:"Rice", 2:"Rice"}, both lookups return 1, so items for product 2 are never
                // checked here.
                var productId = productNames.FirstOrDefault(x => x.Value == productName).Key;
                if (productId != 0)
                {
                    // The negated comparison rejects zero and negative quantities alike.
                    var invalidItems = DeliveryList.Where(item => item.MasterProductId == productId && !(item.Qty > 0));
                    if (invalidItems.Any())
                    {
                        // The loop returns on its first pass, so only the first offending product
                        // is reported, and nothing later in HandleSubmit runs.
                        foreach (var item in invalidItems)
                        {
                            loadingProgress = false;
                            isLoading = false;
                            StateHasChanged();
                            ModifiedSnackBar!.ShowMessage($"'{productName}' can't be set to 0 qty.", Severity.Warning);
                            return;
                        }
                    }
                }
            }

            if (string.IsNullOrEmpty(warehouseDelivery.PersonInCharge))
            {
                loadingProgress = false;
                isLoading = false;
                ModifiedSnackBar!.ShowMessage("Person in charge is required.", Severity.Warning);
                return;
            }
            if (DeliveryList.Count == 0)
            {
                loadingProgress = false;
                isLoading = false;
                StateHasChanged();
                ModifiedSnackBar!.ShowMessage("Please select a product.", Severity.Warning);
                return;
            }
            if (FileDataReceipt == null)
            {
                loadingProgress = false;
                isLoading = false;
                StateHasChanged();
                ModifiedSnackBar!.ShowMessage("Receipt image is required.", Severity.Warning);
                return;
            }
            if (FileDataProof == null)
            {
                loadingProgress = false;
                isLoading = false;
                StateHasChanged();
                ModifiedSnackBar!.ShowMessage("Proof image is required.", Severity.Warning);
                return;
            }

            if (FileDataReceipt != null && FileDataProof != null)
            {
                loadingProgress = false;
                // loadingProgress is cleared but isLoading stays true, so whatever is bound to
                // isLoading keeps showing busy during the uploads and the save.
                isLoading = true;
                StateHasChanged();
                // The proof is uploaded before the receipt. Each returned string is stored on the
                // DTO, the proof as ProofUrl and the receipt as ImageUrl.
                string imgProof = await ClientBlobStorageService!.UploadDeliveryProof(FileDataProof!);
                warehouseDelivery.ProofUrl = imgProof;

                string imgReceipt = await ClientBlobStorageService!.UploadDeliveryReceipt(FileDataReceipt!);
                warehouseDelivery.ImageUrl = imgReceipt;

                warehouseDelivery.WarehouseDeliveryItem = DeliveryList;

                await ClientWarehouseService!.CreateDelivery(warehouseDelivery);

                // The selected files are cleared only after CreateDelivery completes, so another
                // submission needs both files chosen again.
                FileDataReceipt = null;
                FileDataProof = null;
                isLoading = false;
            }
            loadingProgress = false;
            isLoading = false;
        }
        public void BackNavigation()
        {
            // The second argument false navigates inside the app without forcing a full page
            // reload.
            NavigationManager!.NavigateTo("/all-ware-delivery", false);
        }
    }
}
