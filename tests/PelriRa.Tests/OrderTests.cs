/*
 * Drives the client's order, invoice, payment and delivery approval pages through a component-test
 * renderer against the shared Store, checking what each list, single page and dialog shows and
 * what each action writes back. Each page is rendered inside a cascading ValueCallBackContainer
 * whose callbacks append to the badges list, so a test can assert which badge counts were pushed
 * and in what order. Every dialog a page opens renders into the one MudDialogProvider made in the
 * constructor. A typical test clicks a row's button, answers the dialog with Confirm or
 * ConfirmWithReason, then waits for the list to refresh before reading the Store.
 */
using AngleSharp.Dom;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Pages.MasterDelivery;
using PelriRa.Client.Pages.MasterInvoice;
using PelriRa.Client.Pages.MasterPayment;
using PelriRa.Client.Pages.MasterPO;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterInvoiceService;
using PelriRa.Client.Services.ClientMasterPaymentService;
using PelriRa.Client.Services.ClientMasterPOService;
using PelriRa.Shared.Enums;

namespace PelriRa.Tests;

/// <summary>
/// A branch's purchase order through its approvals: order, invoice, payment, delivery.
/// </summary>
public class OrderTests : AppTestContext
{
    /// <summary>
    /// Image bytes uploaded as a delivery photo by SetDelivery and the restock test; these tests
    /// rely only on some file arriving with the image/png content type.
    /// </summary>
    private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

    /// <summary>
    /// Dialogs opened by any page render here, not inside the page, so dialog markup and buttons
    /// are searched through this provider.
    /// </summary>
    private readonly IRenderedComponent<MudDialogProvider> dialogs;

    /// <summary>
    /// What the pages push to the navbar badges, as "PO 2", "Payment 1", ...
    /// </summary>
    private readonly List<string> badges = new();

    /// <summary>
    /// MudBlazor selects and date pickers need a popover provider in the same context, and the
    /// dialog provider must exist before a page opens a dialog.
    /// </summary>
    public OrderTests()
    {
        Render<MudPopoverProvider>();
        dialogs = Render<MudDialogProvider>();
    }

    /// <summary>
    /// The page, opened on an order when an id is given, under the layout's cascaded badge
    /// callbacks.
    /// </summary>
    private IRenderedComponent<TPage> RenderPage<TPage>(int? id = null) where TPage : IComponent
    {
        // Each callback prefixes its badge name, so one list records pushes from every page in
        // order; approving one of three pending orders records "PO 2".
        var container = new ValueCallBackContainer<string>
        {
            POCallBack = value => badges.Add($"PO {value}"),
            InvoiceCallBack = value => badges.Add($"Invoice {value}"),
            PaymentCallBack = value => badges.Add($"Payment {value}"),
            DeliveryCallBack = value => badges.Add($"Delivery {value}"),
        };
        // The page is rendered as the child of a CascadingValue so it receives the container as a
        // cascading parameter, as it would under the layout.
        var host = Render<CascadingValue<ValueCallBackContainer<string>>>(cascade => cascade
            .Add(c => c.Value, container)
            .Add(c => c.ChildContent, (RenderFragment)(builder =>
            {
                builder.OpenComponent<TPage>(0);
                // Id is passed only when given, so list pages render without it; 0 and 1 are
                // render-tree sequence numbers.
                if (id != null) builder.AddComponentParameter(1, "Id", id.Value);
                builder.CloseComponent();
            })));
        // Returns the inner page rather than the cascading host, so Find, FindComponent and
        // Instance act on the page.
        return host.FindComponent<TPage>();
    }

    /// <summary>
    /// Single throws when no button or more than one has this trimmed text, so a label must be
    /// unique within the fragment searched.
    /// </summary>
    private static IElement Button<T>(IRenderedComponent<T> fragment, string text) where T : IComponent =>
        fragment.FindAll("button").Single(button => button.TextContent.Trim() == text);

    /// <summary>
    /// Reads the first cell of each body row, which in these lists is the record id, in display
    /// order.
    /// </summary>
    private static List<string> FirstCells<T>(IRenderedComponent<T> page) where T : IComponent =>
        page.FindAll("tbody tr").Select(row => row.QuerySelector("td").TextContent.Trim()).ToList();

    private void Confirm()
    {
        // The dialog opens after the click's handler runs; Button throws until Yes exists, so the
        // wait retries it, and the click happens once, outside the wait.
        dialogs.WaitForAssertion(() => Button(dialogs, "Yes"));
        Button(dialogs, "Yes").Click();
    }

    private void ConfirmWithReason(string reason)
    {
        // Reject dialogs carry a textarea for the reason; it is set before Yes so the reason goes
        // out with the rejection.
        dialogs.WaitForAssertion(() => dialogs.Find("textarea"));
        dialogs.Find("textarea").Change(reason);
        Button(dialogs, "Yes").Click();
    }

    /// <summary>
    /// The order as the view dialog shows it, rendered on its own.
    /// </summary>
    private IRenderedComponent<OrderDialog> ShowOrder(int id, string title)
    {
        // Rendered on its own rather than through the provider, so its markup is read from this
        // component; poId and title are the dialog's parameters.
        var order = Render<OrderDialog>(parameters => parameters.Add(p => p.poId, id).Add(p => p.title, title));
        // The "title # id" heading is awaited because it appears only once the order has loaded.
        order.WaitForAssertion(() => Assert.Contains($"{title} # {id}", order.Markup));
        return order;
    }

    [Fact]
    public void The_power_user_lists_searches_and_views_the_pending_purchase_orders()
    {
        var page = RenderPage<AllMasterPOApproval>();
        // The pending orders are listed with the highest id first: 3, 2, 1.
        page.WaitForAssertion(() => Assert.Equal(new[] { "3", "2", "1" }, FirstCells(page)));

        // Typing into the search field narrows the rows; "cebu" leaves order 3 only.
        page.FindComponent<MudTextField<string>>().Find("input").Change("cebu");
        page.WaitForAssertion(() => Assert.Equal(new[] { "3" }, FirstCells(page)));

        // With one row left there is one ViewButton, so FindComponent picks order 3's.
        page.FindComponent<ViewButton>().Find("button").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("PURCHASE ORDER # 3", dialogs.Markup));
        // The status banner is awaited separately because it can follow the title; the remaining
        // checks read the same loaded markup.
        dialogs.WaitForAssertion(() => Assert.Contains("ORDER IS WAITING FOR APPROVAL.", dialogs.Markup));
        Assert.Contains("Order Placed", dialogs.Markup);
        Assert.Contains("Mae Dela Cruz", dialogs.Markup);
        Assert.Contains("Mango Puree 1kg", dialogs.Markup);
        Assert.Contains("P 2,436.00", dialogs.Markup);
        Assert.Contains("Paid ahead with the order", dialogs.Markup);
    }

    [Fact]
    public async Task The_order_invoice_payment_and_delivery_lists_are_drawn_before_their_script_and_keep_a_search_when_paged_or_resized()
    {
        // Each list page is checked with a search term that matches some of its own rows.
        await OpenSearchAndPage(typeof(AllMasterPOApproval), "cebu");
        await OpenSearchAndPage(typeof(AllMasterInvoiceApproval), "makati");
        await OpenSearchAndPage(typeof(AllMasterPaymentApproval), "cebu");
        await OpenSearchAndPage(typeof(AllMasterDeliveryApproval), "cebu");
    }

    [Fact]
    public void Approving_a_purchase_order_after_the_confirm_dialog_opens_its_invoice_and_the_PO_badge_follows()
    {
        var page = RenderPage<AllMasterPOApproval>();
        // Wait for the three approve buttons, one per pending order, before clicking.
        page.WaitForAssertion(() => Assert.Equal(3, page.FindComponents<ApproveButton>().Count));

        // Index 1 is the second row, order 2 in the 3, 2, 1 order.
        page.FindComponents<ApproveButton>()[1].Find("button").Click();
        Confirm();

        page.WaitForAssertion(() => Assert.Equal(new[] { "3", "1" }, FirstCells(page)));
        Assert.Contains("Order Successfully Approved", Messages);
        // The badge receives the new pending count: three orders less the approved one gives "PO
        // 2".
        Assert.Equal(new[] { "PO 2" }, badges);
        var order = Store.FindOrder(2);
        // Approving the order moves its invoice to pending while its payment stays not paid.
        Assert.Equal((ApprovalStatus.Approved, ApprovalStatus.Pending, ApprovalStatus.NotPaid), (order.OrderApprovalStatus, order.InvoiceApprovalStatus, order.MasterPayment.PaymentApproval));
    }

    [Fact]
    public void A_purchase_order_rejected_with_a_reason_shows_that_reason_on_the_order()
    {
        var page = RenderPage<AllMasterPOApproval>();
        page.WaitForAssertion(() => Assert.Equal(3, page.FindComponents<RejectButton>().Count));

        // Index 2 is the last row, order 1.
        page.FindComponents<RejectButton>()[2].Find("button").Click();
        ConfirmWithReason("Mango puree is out until next harvest");

        page.WaitForAssertion(() => Assert.Equal(new[] { "3", "2" }, FirstCells(page)));
        Assert.Equal(new[] { "PO 2" }, badges);
        // The reason is read back through the view dialog, which shows the rejected order's banner
        // and reason.
        var order = ShowOrder(1, "PURCHASE ORDER");
        order.WaitForAssertion(() => Assert.Contains("ORDER HAS BEEN REJECTED.", order.Markup));
        Assert.Contains("REASON : Mango puree is out until next harvest", order.Markup);
    }

    [Fact]
    public void One_purchase_order_shows_its_buyer_branch_items_and_total_and_is_approved_there()
    {
        // Opened on order 1 through the Id parameter; the heading shows once the order has loaded.
        var page = RenderPage<SingleMasterPOApproval>(1);
        page.WaitForAssertion(() => Assert.Contains("Purchase Order # 1", page.Markup));

        Assert.Contains("Carla", page.Markup);
        Assert.Contains("Mendoza", page.Markup);
        Assert.Contains("carla.mendoza@pelrira.test", page.Markup);
        Assert.Contains("PelriRa Makati", page.Markup);
        Assert.Contains("Graham Crackers 200g", page.Markup);
        Assert.Contains("P 65.00", page.Markup);
        Assert.Contains("P 2,880.00", page.Markup);

        page.FindComponent<ApproveButton>().Find("button").Click();
        Confirm();
        // The Store is polled because the approval completes after the confirm dialog closes.
        page.WaitForAssertion(() => Assert.Equal(ApprovalStatus.Approved, Store.FindOrder(1).OrderApprovalStatus));
    }

    /// <summary>
    /// Order 1 is pending and offers both buttons; order 4 is waiting for payment and order 13 was
    /// rejected with a reason, so neither offers them.
    /// </summary>
    [Theory]
    [InlineData(1, true, "ORDER IS WAITING FOR APPROVAL.")]
    [InlineData(4, false, "ORDER IS WAITING FOR PAYMENT.")]
    [InlineData(13, false, "REASON : Concentrate is not yet approved for Makati menus")]
    public void One_purchase_order_offers_approve_and_reject_only_while_it_is_pending(int id, bool buttons, string banner)
    {
        var page = RenderPage<SingleMasterPOApproval>(id);
        page.WaitForAssertion(() => Assert.Contains(banner, page.Markup));

        Assert.Equal(buttons, page.FindComponents<ApproveButton>().Any());
        Assert.Equal(buttons, page.FindComponents<RejectButton>().Any());
    }

    [Fact]
    public void A_purchase_order_without_items_opens_with_its_status_and_no_approval_buttons()
    {
        // The items are cleared before rendering, so the page loads an order with no lines: its
        // total reads P 0.00 and no approve button is shown, though the order is still pending.
        Store.FindOrder(2).Items.Clear();
        var page = RenderPage<SingleMasterPOApproval>(2);
        page.WaitForAssertion(() => Assert.Contains("ORDER IS WAITING FOR APPROVAL.", page.Markup));

        Assert.Contains("P 0.00", page.Markup);
        Assert.Empty(page.FindComponents<ApproveButton>());
    }

    [Fact]
    public void The_power_user_approves_one_pending_invoice_and_rejects_another_with_a_reason()
    {
        var page = RenderPage<AllMasterInvoiceApproval>();
        // The pending invoices are listed as 5, 4; row index 1 below is invoice 4.
        page.WaitForAssertion(() => Assert.Equal(new[] { "5", "4" }, FirstCells(page)));

        page.FindComponents<ViewButton>()[1].Find("button").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("INVOICE # 4", dialogs.Markup));
        dialogs.WaitForAssertion(() => Assert.Contains("P 1,950.00", dialogs.Markup));
        // The view dialog is closed before the next click so that only the confirm dialog is open
        // when Confirm looks for Yes.
        Button(dialogs, "CLOSE").Click();

        page.FindComponents<ApproveButton>()[1].Find("button").Click();
        Confirm();
        page.WaitForAssertion(() => Assert.Equal(new[] { "5" }, FirstCells(page)));

        // After invoice 4 is approved only invoice 5's reject button remains.
        page.FindComponent<RejectButton>().Find("button").Click();
        ConfirmWithReason("Lids are sold separately");
        page.WaitForAssertion(() => Assert.Empty(page.FindComponents<RejectButton>()));

        // Each action pushes the remaining pending count: two less one gives 1, then 0.
        Assert.Equal(new[] { "Invoice 1", "Invoice 0" }, badges);
        Assert.Equal(ApprovalStatus.Approved, Store.FindOrder(4).InvoiceApprovalStatus);
        Assert.Equal((ApprovalStatus.Rejected, "Lids are sold separately"), (Store.FindOrder(5).InvoiceApprovalStatus, Store.FindOrder(5).InvoiceRejectReason));
    }

    [Fact]
    public void The_power_user_sees_a_payment_with_its_fees_and_proof_and_approving_it_queues_the_delivery()
    {
        var page = RenderPage<AllMasterPaymentApproval>();
        // The pending payments are listed as 8, 7; row 0 is order 8, which has no shipping fee,
        // and row 1 is order 7, which has a fee of P 150.00.
        page.WaitForAssertion(() => Assert.Equal(new[] { "8", "7" }, FirstCells(page)));
        Assert.Contains("NO SHIPPING FEE", page.FindAll("tbody tr")[0].TextContent);
        Assert.Contains("P 2,808.00", page.FindAll("tbody tr")[0].TextContent);
        Assert.Contains("P 150.00", page.FindAll("tbody tr")[1].TextContent);
        Assert.Contains("P 1,850.00", page.FindAll("tbody tr")[1].TextContent);

        // "makati" leaves only order 7, so the single proof and approve buttons below are that
        // order's.
        page.FindComponent<MudTextField<string>>().Find("input").Change("makati");
        page.WaitForAssertion(() => Assert.Equal(new[] { "7" }, FirstCells(page)));
        // The proof dialog shows the uploaded image and the payment note in a textarea.
        page.FindComponent<ProofOfPaymentButton>().Find("button").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("/uploads/proof-order-7.png", dialogs.Find("img[src*=proof]").GetAttribute("src")));
        Assert.Contains("GCash transfer, ref 7781 2290", dialogs.FindAll("textarea").Select(area => area.TextContent));

        // Approving the payment puts the order's delivery into pending.
        page.FindComponent<ApproveButton>().Find("button").Click();
        Confirm();
        page.WaitForAssertion(() => Assert.Equal(new[] { "Payment 1" }, badges));
        var order = Store.FindOrder(7);
        Assert.Equal((ApprovalStatus.Approved, DeliveryStatus.Pending), (order.MasterPayment.PaymentApproval, order.DeliveryStatus));
    }

    [Fact]
    public void A_payment_rejected_with_a_reason_is_found_by_its_order_and_the_reason_shows_on_the_order()
    {
        var page = RenderPage<AllMasterPaymentApproval>();
        page.WaitForAssertion(() => Assert.Equal(new[] { "8", "7" }, FirstCells(page)));

        // Index 0 is payment 8.
        page.FindComponents<RejectButton>()[0].Find("button").Click();
        ConfirmWithReason("The slip is unreadable");

        page.WaitForAssertion(() => Assert.Equal(new[] { "7" }, FirstCells(page)));
        // Messages collects the texts the app shows to the user; the failure text must be absent.
        Assert.DoesNotContain("Failed to Reject Payment", Messages);
        // The rejected payment is read back through the view dialog under the INVOICE title.
        var order = ShowOrder(8, "INVOICE");
        order.WaitForAssertion(() => Assert.Contains("PAYMENT HAS BEEN REJECTED.", order.Markup));
        Assert.Contains("REASON : The slip is unreadable", order.Markup);
    }

    [Fact]
    public void The_receipt_shows_the_branch_the_proof_and_the_fee_and_its_payment_is_approved_there()
    {
        // The receipt page for order 7 shows the branch, the buyer and the proof image once
        // loaded.
        var page = RenderPage<MasterReceipt>(7);
        page.WaitForAssertion(() => Assert.Contains("Invoice # 7", page.Markup));
        Assert.Contains("PelriRa Makati", page.Markup);
        Assert.Contains("Carla", page.Markup);
        page.WaitForAssertion(() => Assert.Equal("/uploads/proof-order-7.png", page.Find("img[src*=proof]").GetAttribute("src")));
        // The shipping fee field holds order 7's fee of 150.
        Assert.Equal(150m, page.FindComponent<MudTextField<decimal>>().Instance.Value);

        page.FindComponent<ApproveButton>().Find("button").Click();
        Confirm();
        page.WaitForAssertion(() => Assert.Equal(ApprovalStatus.Approved, Store.FindOrder(7).MasterPayment.PaymentApproval));
    }

    /// <summary>
    /// Only order 7's payment is waiting for approval; orders 6 and 9 show their receipt without
    /// approve or reject buttons.
    /// </summary>
    [Theory]
    [InlineData(7, true)]
    [InlineData(6, false)]
    [InlineData(9, false)]
    public void The_receipt_offers_approve_and_reject_only_while_its_payment_waits_for_approval(int id, bool buttons)
    {
        var page = RenderPage<MasterReceipt>(id);
        page.WaitForAssertion(() => Assert.Contains($"Invoice # {id}", page.Markup));

        Assert.Equal(buttons, page.FindComponents<ApproveButton>().Any());
        Assert.Equal(buttons, page.FindComponents<RejectButton>().Any());
    }

    /// <summary>
    /// Approves every pending row of the approval list, then opens the list again.
    /// </summary>
    private IRenderedComponent<TPage> ApproveAllAndReopen<TPage>() where TPage : class, IComponent
    {
        // At least one pending row is needed, or the NotEmpty wait fails.
        var page = RenderPage<TPage>();
        page.WaitForAssertion(() => Assert.NotEmpty(page.FindComponents<ApproveButton>()));
        // The count is taken once; each pass clicks the first button because approved rows leave
        // the list and the rest shift up.
        for (var left = page.FindComponents<ApproveButton>().Count; left > 0; left--)
        {
            page.FindComponents<ApproveButton>()[0].Find("button").Click();
            Confirm();
            // Waiting for the count to drop by one keeps the next click off a row that is already
            // gone; the wait ends inside the iteration, so the captured left still holds this
            // pass's value.
            page.WaitForAssertion(() => Assert.Equal(left - 1, page.FindComponents<ApproveButton>().Count));
        }
        // A fresh render loads the list again from the service rather than reusing the page's
        // state.
        return RenderPage<TPage>();
    }

    [Fact]
    public void Approval_lists_opened_again_after_their_last_pending_item_was_approved_keep_none_to_reject()
    {
        // The client services hold the lists the reopened pages load, so emptiness is checked on
        // them directly.
        var payments = Services.GetRequiredService<IClientMasterPaymentService>();
        var invoices = Services.GetRequiredService<IClientMasterInvoiceService>();
        var orders = Services.GetRequiredService<IClientMasterPOService>();

        // Approving an order makes its invoice pending, so the stages are cleared from the last to
        // the first, and each reopened list is checked right after its own pass.
        ApproveAllAndReopen<AllMasterPaymentApproval>().WaitForAssertion(() => Assert.Empty(payments.MasterPayments));
        ApproveAllAndReopen<AllMasterInvoiceApproval>().WaitForAssertion(() => Assert.Empty(invoices.MasterPOs));
        ApproveAllAndReopen<AllMasterPOApproval>().WaitForAssertion(() => Assert.Empty(orders.MasterPOs));
    }

    /// <summary>
    /// Opens the delivery dialog of the given row and fills it in; the confirm dialog follows.
    /// </summary>
    private async Task SetDelivery(IRenderedComponent<AllMasterDeliveryApproval> page, int row, DateTime eta, string notes, bool photo = true)
    {
        // row selects which order's Update button opens the dialog.
        page.FindComponents<UpdateButton>()[row].Find("button").Click();
        dialogs.WaitForAssertion(() => Assert.Contains("DELIVERY DETAILS", dialogs.Markup));
        // The form shows before the order's delivery is loaded, and loading it replaces the ETA and
        // notes (the loaded notes are never null): fill it in only after that.
        var dialog = dialogs.FindComponent<SetDeliveryDialog>();
        dialog.WaitForState(() => dialog.Instance.MasterDelivery.DeliveryNotes != null);
        var picker = dialogs.FindComponent<MudDatePicker>();
        // DateChanged is an EventCallback that re-renders, so it is invoked on the renderer's
        // dispatcher.
        await dialogs.InvokeAsync(() => picker.Instance.DateChanged.InvokeAsync(eta));
        dialogs.Find("textarea").Change(notes);
        // The upload happens only when photo is true, so the no-photo test submits with no file
        // picked.
        if (photo) dialogs.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(Png, "parcel.png", contentType: "image/png"));
        // SUBMIT raises a confirm dialog, which Confirm answers.
        Button(dialogs, "SUBMIT").Click();
        Confirm();
    }

    [Fact]
    public async Task The_power_user_ships_a_paid_order_with_its_ETA_notes_and_photo_and_its_stock_goes_out()
    {
        var page = RenderPage<AllMasterDeliveryApproval>();
        // The orders waiting to ship are 9 and 10, with 9 in row 0.
        page.WaitForAssertion(() => Assert.Equal(new[] { "9", "10" }, FirstCells(page)));
        // ALL counts every paid order, the completed ones too.
        var paid = Store.Orders.Count(order => order.MasterPayment?.PaymentApproval == ApprovalStatus.Approved);
        // The first four chips are the status filters; ALL is compared with the count computed
        // from the Store.
        Assert.Equal(new[] { $"ALL : {paid}", "PREP SHIPMENT : 2", "IN TRANSIT : 1", "ARRIVED : 1" }, page.FindComponents<MudChip<string>>().Take(4).Select(chip => chip.Find(".mud-chip-content").TextContent.Trim()));

        // Row 0 is order 9, shipped with a photo.
        await SetDelivery(page, 0, new DateTime(2026, 12, 24), "Call the branch before noon");

        // The shipped order leaves the waiting list and the delivery badge drops to 1.
        page.WaitForAssertion(() => Assert.Equal(new[] { "10" }, FirstCells(page)));
        Assert.Contains("Delivery Updated Successfully.", Messages);
        Assert.Equal(new[] { "Delivery 1" }, badges);
        var order = Store.FindOrder(9);
        Assert.Equal((DeliveryStatus.InTransit, new DateTime(2026, 12, 24), "Call the branch before noon"), (order.DeliveryStatus, order.ETA, order.DeliveryNotes));
        // Exactly one image is stored, under the uploads path.
        Assert.StartsWith("/uploads/", Assert.Single(order.DeliveryImages));
        // The quantities left for products 2 and 4 once order 9's items have gone out.
        Assert.Equal((280, 77), (Store.FindProduct(2).MasterInventory.Qty, Store.FindProduct(4).MasterInventory.Qty));
    }

    [Fact]
    public async Task An_order_shipped_without_a_photo_goes_out_with_none_and_its_empty_upload_is_answered_as_no_files()
    {
        var page = RenderPage<AllMasterDeliveryApproval>();
        page.WaitForAssertion(() => Assert.Equal(new[] { "9", "10" }, FirstCells(page)));

        await SetDelivery(page, 0, new DateTime(2026, 12, 24), "No photo yet", photo: false);

        page.WaitForAssertion(() => Assert.Equal(DeliveryStatus.InTransit, Store.FindOrder(9).DeliveryStatus));
        Assert.Empty(Store.FindOrder(9).DeliveryImages);
        // An empty multipart post to the upload endpoint is answered with an empty JSON array.
        var answer = await Services.GetRequiredService<HttpClient>().PostAsync("api/BlobStorage/upload-carousel", new MultipartFormDataContent());
        Assert.Equal("[]", await answer.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task An_order_with_a_product_short_of_stock_is_not_shipped_and_the_product_is_named_and_once_restocked_ships_with_every_photo_picked()
    {
        var page = RenderPage<AllMasterDeliveryApproval>();
        page.WaitForAssertion(() => Assert.Equal(new[] { "9", "10" }, FirstCells(page)));

        // Row 1 is order 10, which includes a product that is short of stock.
        await SetDelivery(page, 1, new DateTime(2026, 12, 24), "Fiesta stock");

        // The message names the short product; the dialog stays open, the status stays pending and
        // neither quantity changes, so nothing was taken from stock.
        dialogs.WaitForAssertion(() => Assert.Contains("Buko Juice Concentrate 1L is out of stock.", Messages));
        Assert.Contains("DELIVERY DETAILS", dialogs.Markup);
        Assert.Equal(DeliveryStatus.Pending, Store.FindOrder(10).DeliveryStatus);
        Assert.Equal((3, 200), (Store.FindProduct(5).MasterInventory.Qty, Store.FindProduct(3).MasterInventory.Qty));

        // Marked arrived meanwhile elsewhere: refused without a product, and the dialog stays.
        Store.FindOrder(10).DeliveryStatus = DeliveryStatus.Arrived;
        // The same dialog is submitted again; its ETA, notes and first photo are still filled in.
        Button(dialogs, "SUBMIT").Click();
        Confirm();
        dialogs.WaitForAssertion(() => Assert.Contains("Delivery Failed, Something went wrong.", Messages));
        Assert.Contains("DELIVERY DETAILS", dialogs.Markup);

        // Restocked, it ships with the first photo and one more picked since, each once.
        Store.FindOrder(10).DeliveryStatus = DeliveryStatus.Pending;
        Store.FindProduct(5).MasterInventory.Qty = 100;
        // The last file input in the dialog adds a second photo to the one already picked.
        dialogs.FindComponents<InputFile>().Last().UploadFiles(InputFileContent.CreateFromBinary(Png, "crates.png", contentType: "image/png"));
        Button(dialogs, "SUBMIT").Click();
        Confirm();
        dialogs.WaitForAssertion(() => Assert.Equal(DeliveryStatus.InTransit, Store.FindOrder(10).DeliveryStatus));
        // Two images are stored: the first photo and the one just added, each once.
        Assert.Equal(2, Store.FindOrder(10).DeliveryImages.Count);
    }

    /// <summary>
    /// Order 11 is in transit and still offers Update; order 12 has arrived and offers only View.
    /// </summary>
    [Theory]
    [InlineData("IN TRANSIT : 1", "11", true)]
    [InlineData("ARRIVED : 1", "12", false)]
    public void The_delivery_list_offers_to_set_the_delivery_until_the_order_has_arrived(string count, string order, bool button)
    {
        var page = RenderPage<AllMasterDeliveryApproval>();
        page.WaitForAssertion(() => Assert.Equal(new[] { "9", "10" }, FirstCells(page)));

        // The chip's inner div is clicked because it is the element that receives the click.
        page.FindComponents<MudChip<string>>().Single(chip => chip.Markup.Contains(count)).Find("div.mud-chip").Click();

        page.WaitForAssertion(() => Assert.Equal(new[] { order }, FirstCells(page)));
        Assert.Single(page.FindComponents<ViewButton>());
        Assert.Equal(button, page.FindComponents<UpdateButton>().Any());
    }
}
