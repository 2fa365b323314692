/*
 * Shows a page, open only to power users, that lists payments awaiting approval in a paged,
 * searchable table. Each row can open its order, open its proof of payment, or be approved or
 * rejected. The render tree is built by hand: a progress bar until the first load finishes, then a
 * title, breadcrumbs, the table and two dialogs that share the selected order id. Every table
 * event writes skip, take or search text into one shared request object and reloads from the
 * payment service. After a successful approval or rejection the page reloads and reports the new
 * count through a cascading callback.
 */
using PelriRa.Client.Response;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;

namespace PelriRa.Client.Pages.MasterPayment
{
    [Route("/all-payment-approval")]
    [Authorize(Roles = "POWERUSER")]
    public class AllMasterPaymentApproval : ComponentBase
    {
        /// <summary>
        /// Seven labelled columns plus the blank action column rendered by RenderHeader make eight
        /// header cells, which is the THCount passed to the table.
        /// </summary>
        private static readonly string[] TableHeaders =
        {
            "No.", "Branch", "Order Date", "Delivery Method", "Shipping Fee", "Amount Paid", "Approval Status"
        };

        /// <summary>
        /// Remembered from the last page-size change so that clearing the search can restart at the
        /// first page with the same page size.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;
        
        [Inject] IJSRuntime JavaScript { get; set; } = default!;

        [Inject] ModifiedSnackBar ModifiedSnackBar { get; set; } = default!;

        [Inject] IDialogService DialogService { get; set; } = default!;

        [Inject] Services.ClientMasterPaymentService.IClientMasterPaymentService ClientMasterPaymentService { get; set; } = default!;

        [Inject] NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// The cascading container's PaymentCallBack receives the refreshed pending count, as text,
        /// after each successful approval or rejection.
        /// </summary>
        [CascadingParameter] ValueCallBackContainer<string> ValueCallBackContainer { get; set; } = new();

        private int TotalItems { get; set; }

        /// <summary>
        /// Empty or whitespace means no search is active, and paging handlers then load the plain
        /// pending list instead of searching.
        /// </summary>
        public string TextValue { get; set; } = string.Empty;

        /// <summary>
        /// A single request object is changed in place by every handler, so skip, take, search text
        /// and approval status carry over from one request to the next.
        /// </summary>
        private GetPaginatedDTO Paginated = new GetPaginatedDTO();

        private List<GetPaymentDTO> Payments = new List<GetPaymentDTO>();

        private global::PelriRa.Shared.Models.PaymentCycle.MasterPayment singleMasterPayments = new global::PelriRa.Shared.Models.PaymentCycle.MasterPayment();

        private bool loadingProgress = true;
        private bool tableLoading = true;
        /// <summary>
        /// Shared by both dialogs. Clicking View or Proof on a row sets it, so whichever dialog
        /// opens shows the order of the last row clicked.
        /// </summary>
        private int poId;
        private bool visible;
        private bool visibleProof;

        /// <summary>
        /// Replaced in OnInitializedAsync with full-screen or large options depending on the screen
        /// width. This default only applies if that call has not yet finished.
        /// </summary>
        private DialogOptions dialogOptions = new DialogOptions();
        DialogOptions dialogOptionsProof = new() { MaxWidth = MaxWidth.ExtraSmall, FullWidth = true, Position = DialogPosition.TopCenter, CloseButton = true };

        private List<BreadcrumbItem> _items = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Payment", "#", true, null),
            new BreadcrumbItem("For Approval", "/all-payment-approval", false, null)
        };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // OnInitializedAsync awaits script and service calls, so the first render happens
            // while this flag is still true. It shows only the progress bar, and neither the table
            // nor the dialogs exist until loading finishes.
            if (loadingProgress)
            {
                builder.OpenComponent<Components.Progress.ProgressBar>(0);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "Class", "pa-xxl-10 pa-5");

            builder.OpenComponent<MudText>(3);
            builder.AddComponentParameter(4, "Typo", Typo.h4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(title => title.AddContent(0, "PAYMENTS")));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(6);
            builder.AddComponentParameter(7, "Items", _items);
            builder.AddComponentParameter(8, "Class", "ml-n2 mb-n5");
            builder.CloseComponent();

            builder.OpenComponent<Components.TableContainer.TableWithPagination<GetPaymentDTO>>(9);
            // The handlers given here are async void. The table's callback therefore finishes
            // before the data arrives, and each handler calls StateHasChanged itself once its
            // request completes.
            builder.AddComponentParameter(10, "RowsPerPageChanged", EventCallback.Factory.Create<TableStates>(this, HandleRowsPerPageChangedInRazor));
            builder.AddComponentParameter(11, "SearchBar", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
            builder.AddComponentParameter(12, "Paginated", EventCallback.Factory.Create<TableStates>(this, HandlePaginatedBtn));
            builder.AddComponentParameter(13, "THCount", 8);
            builder.AddComponentParameter(14, "TotalItems", TotalItems);
            builder.AddComponentParameter(15, "tableLoading", tableLoading);
            builder.AddComponentParameter(16, "Title", "PAYMENT");
            builder.AddComponentParameter(17, "Items", Payments);
            builder.AddComponentParameter(18, "ID", "table");
            builder.AddComponentParameter(19, "TableHeader", (RenderFragment)RenderHeader);
            builder.AddComponentParameter(20, "RowTemplate", (RenderFragment<GetPaymentDTO>)RenderRow);
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenComponent<MudDialog>(21);
            builder.AddComponentParameter(22, "Options", dialogOptions);
            builder.AddComponentParameter(23, "Style", "overflow-y: auto!important;");
            builder.AddComponentParameter(24, "Visible", visible);
            // When the dialog closes itself, this keeps the visible flag in step so the next View
            // click opens it again rather than toggling it off.
            builder.AddComponentParameter(25, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => visible = value));
            builder.AddAttribute(26, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<Components.Dialog.OrderDialog>(0);
                content.AddComponentParameter(1, "poId", poId);
                content.AddComponentParameter(2, "title", "INVOICE");
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudDialog>(27);
            builder.AddComponentParameter(28, "Class", "no-dialog");
            builder.AddComponentParameter(29, "Options", dialogOptionsProof);
            builder.AddComponentParameter(30, "Visible", visibleProof);
            // Keeps visibleProof in step when the proof dialog is closed by its own button, in the
            // same way as the order dialog above.
            builder.AddComponentParameter(31, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => visibleProof = value));
            builder.AddAttribute(32, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<Components.Dialog.ProofOfPaymentDialog>(0);
                content.AddComponentParameter(1, "poId", poId);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            foreach (var header in TableHeaders)
            {
                // Using one sequence number inside the loop is valid for repeated content. Header
                // text is inserted as raw markup without encoding, which only works because the
                // labels are fixed constants.
                builder.AddMarkupContent(0, $"<th class=\"text-center\">{header}</th>");
            }
            builder.AddMarkupContent(1, "<th></th>");
        }

        private RenderFragment RenderRow(GetPaymentDTO payment) => builder =>
        {
            // The amount and status cells use their own class strings instead of this shared one.
            const string cellClass = "py-sm-5 py-3 text-end text-sm-center";

            builder.OpenElement(0, "td");
            builder.AddAttribute(1, "data-title", "No.");
            builder.AddAttribute(2, "class", cellClass);
            builder.AddContent(3, payment.OrderId);
            builder.CloseElement();

            builder.OpenElement(4, "td");
            builder.AddAttribute(5, "data-title", "BranchName");
            builder.AddAttribute(6, "class", cellClass);
            builder.AddContent(7, payment.BranchName);
            builder.CloseElement();

            builder.OpenElement(8, "td");
            builder.AddAttribute(9, "data-title", "OrderDate");
            builder.AddAttribute(10, "class", cellClass);
            builder.AddContent(11, payment.CreatedAt);
            builder.CloseElement();

            builder.OpenElement(12, "td");
            builder.AddAttribute(13, "data-title", "DeliMethod");
            builder.AddAttribute(14, "class", cellClass);
            builder.AddContent(15, payment.DeliveryMethod);
            builder.CloseElement();

            builder.OpenElement(16, "td");
            builder.AddAttribute(17, "data-title", "ShippingFee");
            builder.AddAttribute(18, "class", cellClass);
            builder.OpenComponent<MudText>(19);
            builder.AddAttribute(20, "ChildContent", (RenderFragment)(text =>
                text.AddContent(0, payment.ShippingFee != 0 ? $"P {payment.ShippingFee:N2}" : "NO SHIPPING FEE")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(21, "td");
            builder.AddAttribute(22, "data-title", "Amount");
            builder.AddAttribute(23, "class", "py-sm-5 py-3 py-3 text-end text-sm-center");
            builder.AddContent(24, $"P {payment.PaymentAmount:N2}");
            builder.CloseElement();

            builder.OpenElement(25, "td");
            builder.AddAttribute(26, "data-title", "Status");
            builder.AddAttribute(27, "class", "py-3 text-end text-sm-center");
            // Any approval value not listed here leaves the status cell empty.
            switch (payment.PaymentApproval)
            {
                case ApprovalStatus.Pending:
                    RenderStatusChip(builder, Color.Warning, "Pending");
                    break;
                case ApprovalStatus.Approved:
                    RenderStatusChip(builder, Color.Success, "Approved");
                    break;
                case ApprovalStatus.Rejected:
                    RenderStatusChip(builder, Color.Error, "Rejected");
                    break;
            }
            builder.CloseElement();

            builder.OpenElement(28, "td");
            builder.AddAttribute(29, "class", "text-end text-sm-start");
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "d-flex justify-content-end justify-content-sm-start");
            // The proof button needs both the upload flag and a non-empty image string. A null
            // image string still passes the inequality test, so only the empty string hides the
            // button.
            if (payment.ImageUploadStatus && payment.PaymentImage != "")
            {
                builder.OpenComponent<Components.ButtonContainer.ProofOfPaymentButton>(32);
                // Each lambda captures its own row's OrderId, so buttons act on the row they are
                // drawn in.
                builder.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create(this, () => ShowProof(payment.OrderId)));
                builder.CloseComponent();
            }
            builder.OpenComponent<Components.ButtonContainer.ViewButton>(34);
            builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create(this, () => ShowOrder(payment.OrderId)));
            builder.CloseComponent();
            builder.OpenComponent<Components.ButtonContainer.ApproveButton>(36);
            builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create(this, () => ApprovePayment(payment.OrderId)));
            builder.CloseComponent();
            builder.OpenComponent<Components.ButtonContainer.RejectButton>(38);
            builder.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create(this, () => RejectPayment(payment.OrderId)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        };

        /// <summary>
        /// Opening a region gives the chip its own sequence numbering starting at 0, so its numbers
        /// do not clash with the sequence numbers of the row that contains it.
        /// </summary>
        private static void RenderStatusChip(RenderTreeBuilder builder, Color color, string label)
        {
            builder.OpenRegion(100);
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Text);
            builder.AddComponentParameter(2, "Size", Size.Small);
            builder.AddComponentParameter(3, "Color", color);
            builder.AddComponentParameter(4, "Class", "rounded-3 text-uppercase");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, label)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// These only raise the flags. Rows use ShowOrder and ShowProof, which also set poId.
        /// </summary>
        private void OpenDialog() {
            visible = true;
        }
        private void OpenDialogProof()
        {
            visibleProof = true;
        }

        protected override async Task OnInitializedAsync()
        {
            // Requires the host page to provide screenResolution.getWidth. A width of 600 or less,
            // for example 600, gets a full-screen dialog; 601 gets a large, full-width dialog at
            // the top centre.
            int screenWidth = await JavaScript.InvokeAsync<int>("screenResolution.getWidth");
            if (screenWidth <= 600) //xxs, xs, sm
            {
                dialogOptions = new DialogOptions() { FullScreen = true, CloseButton = true };
            }
            else
            {
                dialogOptions = new DialogOptions() { MaxWidth = MaxWidth.Large, FullWidth = true,  Position = DialogPosition.TopCenter, CloseButton = true };
            }

            loadingProgress = true;

            tableLoading = true;

            // This call is awaited before the paginated fetch, but its return value is not used in
            // this method.
            await ClientMasterPaymentService.GetAllPendingPayment();

            // The first page uses whatever skip, take and filters the request object starts with.
            // Count is the total number of matching items, used by the pager, while ResponseData
            // holds the current page.
            PaginatedTableResponse<GetPaymentDTO> paymentResponse = await ClientMasterPaymentService.GetAllPendingPaymentPaginated(Paginated);

            TotalItems = paymentResponse.Count;

            Payments = paymentResponse.ResponseData;

            loadingProgress = false;
            tableLoading = false;
            // The host page must define TablePaginate. The table is drawn first, so the script
            // finds it.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        private void ShowOrder(int id)
        {
            // Toggles rather than sets the flag. Together with the VisibleChanged callback, this
            // opens the dialog on a click while it is closed.
            visible = !visible;
            poId = id;
        }

        private void ShowProof(int id)
        {
            visibleProof = !visibleProof;
            poId = id;
        }

        private async Task ApprovePayment(int Id)
        {
          // The approval dialog receives its prompt text, button label and colour as named
          // parameters.
          var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want approve this payment?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Success);

            var dialog = DialogService.Show<Components.Dialog.ApprovalDialog>("Approve Payment", parameters);
            var result = await dialog.Result;

            // Only a boolean true result counts as confirmation. Cancelling, or any other data,
            // leaves the list unchanged and sends nothing to the service.
            if (result.Data is bool && (bool)result.Data == true)
            {
                var Status = await ClientMasterPaymentService.ApprovedPayment(Id);

                // A positive status is treated as success. The current page is then fetched again
                // with the same request object, so the approved row drops out if the list holds
                // only pending payments, and the new total goes to the cascading callback.
                if (Status > 0)
                {
                    PaginatedTableResponse<GetPaymentDTO> paymentResponse = await ClientMasterPaymentService.GetAllPendingPaymentPaginated(Paginated);
                    ValueCallBackContainer.PaymentCallBack?.Invoke(paymentResponse.Count.ToString());
                    TotalItems = paymentResponse.Count;
                    Payments = paymentResponse.ResponseData;
                    StateHasChanged();
                }
            }
        }

        private async Task RejectPayment(int Id)
        {
            var parameters = new DialogParameters();
            // The lookup is by the payment's order id, the id the row carries. If nothing matches,
            // Payment is null and rejection shows an error only after the user confirms.
            global::PelriRa.Shared.Models.PaymentCycle.MasterPayment? Payment = ClientMasterPaymentService.MasterPayments.Find(x => x.MasterPOId == Id);
            parameters.Add("ContentText", "Are you sure you want reject this payment?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Error);
            // The looked-up record, which may be null, is handed to the reject dialog.
            parameters.Add("MasterPayment", Payment);
            var dialog = DialogService.Show<Components.Dialog.RejectWithReasonDialog>("Reject Payment", parameters);
            var result = await dialog.Result;

            if (result.Data is bool && (bool)result.Data == true)
            {
                if(Payment != null)
                {
                    // The record is kept in a field and passed together with the order id to the
                    // service's reject call.
                    singleMasterPayments = Payment;
                    var Status = await ClientMasterPaymentService.RejectPayment(Id,singleMasterPayments);
                    // On a positive status, the same refresh as approval runs: reload the current
                    // page, report the count, and re-render.
                    if (Status > 0)
                    {
                        PaginatedTableResponse<GetPaymentDTO> paymentResponse = await ClientMasterPaymentService.GetAllPendingPaymentPaginated(Paginated);
                        ValueCallBackContainer.PaymentCallBack?.Invoke(paymentResponse.Count.ToString());
                            TotalItems = paymentResponse.Count;
                        Payments = paymentResponse.ResponseData;
                        StateHasChanged();
                    }
                } else
                {
                    ModifiedSnackBar.ShowMessage("Failed to Reject Payment", Severity.Error);

                }
            }
        }

        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            tableLoading = true;

            RowsPerPage = state.PageSize;

            // Skip is computed from the table's zero-based page index, for example page 2 at 10
            // rows gives Skip 20 and Take 10.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            // While a search term is kept in TextValue, paging goes through the search endpoint,
            // which still carries the earlier SearchValue in the request.
            PaginatedTableResponse<GetPaymentDTO> paymentResponse = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterPaymentService.GetAllPendingPaymentPaginated(Paginated) : await ClientMasterPaymentService.SearchPendingPayment(Paginated);

            TotalItems = paymentResponse.Count;
            Payments = paymentResponse.ResponseData;

            tableLoading = false;

            StateHasChanged();
        }

        private async void HandleSearchTextValue(string textValue)
        {
            // Kept so that paging and page-size changes search again while a term is in force.
            TextValue = textValue;
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                tableLoading = true;

                // Only SearchValue changes here. Skip and Take stay as the last paging event left
                // them.
                Paginated.SearchValue = textValue;
                PaginatedTableResponse<GetPaymentDTO> paymentResponse = await ClientMasterPaymentService.SearchPendingPayment(Paginated);

                TotalItems = paymentResponse.Count;
                Payments = paymentResponse.ResponseData;

                tableLoading = false;

                StateHasChanged();

                return;
            }
            else
            {
                tableLoading = true;
                // Clearing the search returns to the first page at the remembered page size.
                // Paginated.SearchValue is not cleared here, so the plain list request still
                // carries the old text.
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;

                PaginatedTableResponse<GetPaymentDTO> paymentResponse = await ClientMasterPaymentService.GetAllPendingPaymentPaginated(Paginated);

                TotalItems = paymentResponse.Count;
                Payments = paymentResponse.ResponseData;

                tableLoading = false;

                StateHasChanged();

                return;
            }
        }

        private async void HandlePaginatedBtn(TableStates state)
        {
            tableLoading = true;

            // Same skip arithmetic as the page-size handler. Page 0 at 25 rows gives Skip 0 and
            // Take 25.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            // Choosing between search and plain list by TextValue keeps results filtered while the
            // user pages through a search.
            PaginatedTableResponse<GetPaymentDTO> paymentResponse = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterPaymentService.GetAllPendingPaymentPaginated(Paginated) : await ClientMasterPaymentService.SearchPendingPayment(Paginated);

            TotalItems = paymentResponse.Count;
            Payments = paymentResponse.ResponseData;

            tableLoading = false;

            StateHasChanged();
        }

        private async Task ChangeSelectedStatus(ApprovalStatus? status)
        {
            // A null status is stored as given. The reload uses the plain pending list even if a
            // search term is active, and tableLoading is not toggled.
            Paginated.ApprovalStatus = status;

            PaginatedTableResponse<GetPaymentDTO> paymentResponse = await ClientMasterPaymentService.GetAllPendingPaymentPaginated(Paginated);
            TotalItems = paymentResponse.Count;
            Payments = paymentResponse.ResponseData;
            StateHasChanged();
        }
    }
}
