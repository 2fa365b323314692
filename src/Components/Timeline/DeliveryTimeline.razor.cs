/*
 * Renders an order's delivery progress as a vertical MudBlazor timeline, building the render tree
 * in code instead of Razor markup. BuildRenderTree emits a style block and a container holding a
 * MudTimeline, and BuildTimelineItems fills it with up to five stages from arrival down to order
 * placement. Each stage picks a highlighted (Success) or default variant from the approval and
 * delivery statuses on masterPO, then supplies a detail fragment that reads the same object. The
 * helpers AddTimelineItem, AddText and AddChip wrap each emitted component in its own region, so
 * every builder method can number its frames from zero.
 */
using PaymentCycleDTO = PelriRa.Shared.DTOs.PaymentCycleDTO;
using PelriRa.Shared.Enums;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace PelriRa.Client.Components.Timeline
{
    public class DeliveryTimeline : ComponentBase
    {
        /// <summary>
        /// Custom formats with no leading zeros and a 12-hour clock; "/" and "tt" take the current
        /// culture's date separator and AM/PM designators.
        /// </summary>
        private const string DateTimeFormat = "M/d/yyyy h:mm tt";
        private const string DateFormat = "M/d/yyyy";
        private const string SecondaryClass = "mud-text-secondary";
        /// <summary>
        /// Inline overrides for highlighted timestamps, marked !important to beat the body2 rule in
        /// TimelineStyles; the large variant differs only in font size (14px vs 13px).
        /// </summary>
        private const string HighlightStyle = "font-size: 13px!important; color: #37E967!important; font-weight: 500!important;";
        private const string LargeHighlightStyle = "font-size: 14px!important; color: #37E967!important; font-weight: 500!important;";

        /// <summary>
        /// Emitted as raw markup on every render; the selectors are not scoped, so while this
        /// element is in the DOM they restyle every matching MudBlazor element on the page.
        /// </summary>
        private const string TimelineStyles = @"<style>
        .timeline-div{
            border-radius: 10px; 
            min-height: 385px;
            background: #F5F7FC;
        }
        .mud-timeline-item-dot .mud-timeline-item-dot-inner.mud-timeline-dot-default{
            background: #D4E0EE !important;
            color: #53657B !important;
        }
        .mud-timeline-item-dot .mud-timeline-item-dot-inner.mud-timeline-dot-success{
            background: #67FF9A !important;
        }
        .mud-typography-body1{
            color: #5F6E85 !important;
            font-weight: 600!important;
            font-size: 16px!important;
        }
        .mud-typography-body2 {
            color: #929EAB !important;
            font-weight: 400 !important;
            font-size: 13px !important;
            margin-top: 2px!important;
        }
        .mud-timeline-vertical::before{
            background: #CEDCED !important;
        }
    </style>";

        /// <summary>
        /// SVG inner markup handed to MudIcon's Icon parameter, one per timeline stage.
        /// </summary>
        private const string CheckIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41L9 16.17z\"/>";
        private const string TruckIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M3 15h.78c.55-.61 1.34-1 2.22-1s1.67.39 2.22 1H15V6H3v9z\" opacity=\".3\"/><path d=\"M17 8V4H3c-1.1 0-2 .9-2 2v11h2c0 1.66 1.34 3 3 3s3-1.34 3-3h6c0 1.66 1.34 3 3 3s3-1.34 3-3h2v-5l-3-4h-3zM6 18c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm9-3H8.22c-.55-.61-1.33-1-2.22-1s-1.67.39-2.22 1H3V6h12v9zm3 3c-.55 0-1-.45-1-1s.45-1 1-1 1 .45 1 1-.45 1-1 1zm-1-6V9.5h2.5l1.96 2.5H17z\"/>";
        private const string PackageIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><polygon enable-background=\"new\" opacity=\".3\" points=\"4,7 20,7 20,3.98 4,4\"/><path d=\"M5,20h14V9H5V20z M9,12h6v2H9V12z\" enable-background=\"new\" opacity=\".3\"/><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M19,20H5V9h14V20z M20,7H4V4l16-0.02V7z\"/><rect height=\"2\" width=\"6\" x=\"9\" y=\"12\"/></g></g>";
        private const string PaymentIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M4 6h16v2H4zm0 6h16v6H4z\" opacity=\".3\"/><path d=\"M20 4H4c-1.11 0-1.99.89-1.99 2L2 18c0 1.11.89 2 2 2h16c1.11 0 2-.89 2-2V6c0-1.11-.89-2-2-2zm0 14H4v-6h16v6zm0-10H4V6h16v2z\"/>";
        private const string ReceiptIcon = "<path d=\"M19,19c0,0.55-0.45,1-1,1s-1-0.45-1-1v-3H8V5h11V19z\" opacity=\".3\"/><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/><g><path d=\"M19.5,3.5L18,2l-1.5,1.5L15,2l-1.5,1.5L12,2l-1.5,1.5L9,2L7.5,3.5L6,2v14H3v3c0,1.66,1.34,3,3,3h12c1.66,0,3-1.34,3-3V2 L19.5,3.5z M19,19c0,0.55-0.45,1-1,1s-1-0.45-1-1v-3H8V5h11V19z\"/><rect height=\"2\" width=\"6\" x=\"9\" y=\"7\"/><rect height=\"2\" width=\"2\" x=\"16\" y=\"7\"/><rect height=\"2\" width=\"6\" x=\"9\" y=\"10\"/><rect height=\"2\" width=\"2\" x=\"16\" y=\"10\"/></g>";

        /// <summary>
        /// Defaults to an empty order so rendering can read its properties before a parent supplies
        /// a value.
        /// </summary>
        [Parameter]
        public PaymentCycleDTO.GetOrderDTO masterPO { get; set; } = new PaymentCycleDTO.GetOrderDTO();

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed per call site so the Blazor diff can match frames between
            // renders.
            builder.AddMarkupContent(0, TimelineStyles);
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "py-13 pa-6 timeline-div");
            builder.OpenComponent<MudTimeline>(3);
            // Runs when MudTimeline renders its child content, so the items reflect masterPO at
            // that moment.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildTimelineItems);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Items are emitted top to bottom, newest stage first; each branch has its own sequence
        /// number, so switching between variants replaces the item rather than patching it. A null
        /// OrderApprovalStatus compares as the enum's zero value here.
        /// </summary>
        private void BuildTimelineItems(RenderTreeBuilder builder)
        {
            bool approved = masterPO.OrderApprovalStatus.GetValueOrDefault() == ApprovalStatus.Approved
                && masterPO.PaymentApproval == ApprovalStatus.Approved;

            // The arrival stage has no placeholder: it appears only when the order has arrived and
            // both approvals are Approved.
            if (masterPO.DeliveryStatus == DeliveryStatus.Arrived && approved)
            {
                AddTimelineItem(builder, 0, Color.Success, BuildArrivedDetails, CheckIcon);
            }

            // Highlighted only while exactly InTransit. Once Arrived, this falls to the pending
            // variant, which then shows the last-update time; for example, Arrived with both
            // approvals gives item 0 in Success plus item 2 in Default with a timestamp.
            if (masterPO.DeliveryStatus == DeliveryStatus.InTransit && approved)
            {
                AddTimelineItem(builder, 1, Color.Success, BuildInTransitDetails, TruckIcon);
            }
            else
            {
                AddTimelineItem(builder, 2, Color.Default, BuildInTransitPendingDetails, TruckIcon);
            }

            // Same pattern: Success only while exactly Preparing; later delivery states get the
            // default variant, which then shows the timestamp.
            if (masterPO.DeliveryStatus == DeliveryStatus.Preparing && approved)
            {
                AddTimelineItem(builder, 3, Color.Success, BuildPreparingDetails, PackageIcon);
            }
            else
            {
                AddTimelineItem(builder, 4, Color.Default, BuildPreparingPendingDetails, PackageIcon);
            }

            // Example: order Approved, payment InReview, delivery Pending gives a highlighted
            // payment item with a Pending chip; any other combination uses BuildPaymentDetails.
            bool paymentAwaited = masterPO.OrderApprovalStatus.GetValueOrDefault() == ApprovalStatus.Approved
                && (masterPO.PaymentApproval == ApprovalStatus.InReview || masterPO.PaymentApproval == ApprovalStatus.Pending)
                && masterPO.DeliveryStatus == DeliveryStatus.Pending;

            if (paymentAwaited)
            {
                AddTimelineItem(builder, 5, Color.Success, BuildPaymentAwaitedDetails, PaymentIcon);
            }
            else
            {
                AddTimelineItem(builder, 6, Color.Default, BuildPaymentDetails, PaymentIcon);
            }

            // Lifted comparison on the nullable status: null is not equal to Pending, so a missing
            // status takes the else branch.
            if (masterPO.OrderApprovalStatus == ApprovalStatus.Pending)
            {
                // This variant formats CreatedAt with its parameterless ToString rather than
                // DateTimeFormat, so its text follows that type's default formatting.
                AddTimelineItem(builder, 7, Color.Success, BuildOrderAwaitingDetails, ReceiptIcon);
            }
            else
            {
                AddTimelineItem(builder, 8, Color.Default, BuildOrderPlacedDetails, ReceiptIcon);
            }
        }

        /// <summary>
        /// Receive status colouring: Received is green, Pending is amber, and any other value is
        /// red.
        /// </summary>
        private void BuildArrivedDetails(RenderTreeBuilder builder)
        {
            AddText(builder, 0, Typo.body1, "fw-bold", null, "Arrived");
            AddText(builder, 1, Typo.body2, SecondaryClass, null, "RECEIVE STATUS :");

            string statusColor;
            if (masterPO.OrderReceiveStatus == OrderReceiveStatus.Received)
            {
                statusColor = "#29F360";
            }
            else if (masterPO.OrderReceiveStatus == OrderReceiveStatus.Pending)
            {
                statusColor = "#F3AA29";
            }
            else
            {
                statusColor = "#FF5555";
            }
            AddText(builder, 2, Typo.body2, SecondaryClass, $"color: {statusColor}!important;", masterPO.OrderReceiveStatus.ToString());

            // Comments are shown only when the order is not fully received and there is text to
            // show.
            if (masterPO.OrderReceiveStatus != OrderReceiveStatus.Received && !string.IsNullOrEmpty(masterPO.Comments))
            {
                AddText(builder, 3, Typo.body1, "fw-bold mt-3", null, "COMMENTS :");
                AddText(builder, 4, Typo.body2, SecondaryClass, null, masterPO.Comments);
            }
        }

        private void BuildInTransitDetails(RenderTreeBuilder builder)
        {
            AddText(builder, 0, Typo.body1, "fw-bold", null, "In Transit");
            // If ETA is null the conditional call yields null and the concatenation leaves just
            // "ETA : ".
            AddText(builder, 1, Typo.body2, SecondaryClass, LargeHighlightStyle, "ETA : " + masterPO.ETA?.ToString(DateFormat));

            if (!string.IsNullOrEmpty(masterPO.DeliveryNotes))
            {
                AddText(builder, 2, Typo.body1, "fw-bold mt-3", null, "Notes :");
                AddText(builder, 3, Typo.body2, SecondaryClass, null, masterPO.DeliveryNotes);
            }
        }

        private void BuildInTransitPendingDetails(RenderTreeBuilder builder)
        {
            AddText(builder, 0, Typo.body1, "fw-bold", null, "In Transit");
            AddText(builder, 1, Typo.body2, SecondaryClass, null, "LAST UPDATE :");

            // The timestamp appears once delivery has reached InTransit or Arrived; earlier states
            // show a Pending chip instead.
            if (masterPO.DeliveryStatus == DeliveryStatus.InTransit || masterPO.DeliveryStatus == DeliveryStatus.Arrived)
            {
                AddText(builder, 2, Typo.body2, SecondaryClass, LargeHighlightStyle, masterPO.DeliveryLastUpdate.ToString(DateTimeFormat));
            }
            else
            {
                // Uses sequence 3 rather than 2 so the text and the chip occupy distinct slots in
                // the diff.
                AddChip(builder, 3, Color.Warning, "Pending");
            }

            if (!string.IsNullOrEmpty(masterPO.DeliveryNotes))
            {
                AddText(builder, 4, Typo.body1, "fw-bold mt-3", null, "Notes :");
                AddText(builder, 5, Typo.body2, SecondaryClass, null, masterPO.DeliveryNotes);
            }
        }

        private void BuildPreparingDetails(RenderTreeBuilder builder)
        {
            AddText(builder, 0, Typo.body1, "fw-bold", null, "Preparing Shipment");
            AddText(builder, 1, Typo.body2, SecondaryClass, HighlightStyle, masterPO.PaymentLastUpdate.ToString(DateTimeFormat));
        }

        /// <summary>
        /// Shows the delivery timestamp for Preparing, InTransit or Arrived, and a Pending chip for
        /// any earlier state.
        /// </summary>
        private void BuildPreparingPendingDetails(RenderTreeBuilder builder)
        {
            AddText(builder, 0, Typo.body1, "fw-bold", null, "Preparing Shipment");
            AddText(builder, 1, Typo.body2, SecondaryClass, null, "LAST UPDATE :");

            if (masterPO.DeliveryStatus == DeliveryStatus.Preparing
                || masterPO.DeliveryStatus == DeliveryStatus.InTransit
                || masterPO.DeliveryStatus == DeliveryStatus.Arrived)
            {
                AddText(builder, 2, Typo.body2, SecondaryClass, HighlightStyle, masterPO.DeliveryLastUpdate.ToString(DateTimeFormat));
            }
            else
            {
                AddChip(builder, 3, Color.Warning, "Pending");
            }
        }

        /// <summary>
        /// Fixed content: reached only in the paymentAwaited case, so it always shows the Pending
        /// chip.
        /// </summary>
        private void BuildPaymentAwaitedDetails(RenderTreeBuilder builder)
        {
            AddText(builder, 0, Typo.body1, "fw-bold", null, "Payment");
            AddText(builder, 1, Typo.body2, SecondaryClass, null, "APPROVAL :");
            AddChip(builder, 2, Color.Warning, "Pending");
        }

        /// <summary>
        /// Approved shows the payment timestamp, Pending or InReview a warning chip, and Rejected
        /// an error chip; any other value renders only the heading and label.
        /// </summary>
        private void BuildPaymentDetails(RenderTreeBuilder builder)
        {
            AddText(builder, 0, Typo.body1, "fw-bold", null, "Payment");
            AddText(builder, 1, Typo.body2, SecondaryClass, null, "APPROVAL :");

            if (masterPO.PaymentApproval == ApprovalStatus.Approved)
            {
                AddText(builder, 2, Typo.body2, SecondaryClass, HighlightStyle, masterPO.PaymentLastUpdate.ToString(DateTimeFormat));
            }
            else if (masterPO.PaymentApproval == ApprovalStatus.Pending || masterPO.PaymentApproval == ApprovalStatus.InReview)
            {
                AddChip(builder, 3, Color.Warning, "Pending");
            }
            else if (masterPO.PaymentApproval == ApprovalStatus.Rejected)
            {
                AddChip(builder, 4, Color.Error, "Rejected");
            }
        }

        private void BuildOrderAwaitingDetails(RenderTreeBuilder builder)
        {
            AddText(builder, 0, Typo.body1, "fw-bold", null, "Order Placed");
            AddText(builder, 1, Typo.body2, SecondaryClass, null, "CREATED AT :");
            AddText(builder, 2, Typo.body2, SecondaryClass, HighlightStyle, masterPO.CreatedAt.ToString());
        }

        private void BuildOrderPlacedDetails(RenderTreeBuilder builder)
        {
            AddText(builder, 0, Typo.body1, "fw-bold", null, "Order Placed");
            AddText(builder, 1, Typo.body2, SecondaryClass, null, "CREATED AT :");
            AddText(builder, 2, Typo.body2, SecondaryClass, HighlightStyle, masterPO.CreatedAt.ToString(DateTimeFormat));

            // Reached for every order status except Pending, including null, so the chip marks
            // only an explicit rejection.
            if (masterPO.OrderApprovalStatus.GetValueOrDefault() == ApprovalStatus.Rejected)
            {
                AddChip(builder, 3, Color.Error, "Rejected");
            }
        }

        /// <summary>
        /// Wraps one MudTimelineItem in a region keyed by the caller's sequence, which lets the
        /// inner frames restart at zero. The details go into the ItemOpposite slot, and the dot
        /// fragment captures the icon string for its later render.
        /// </summary>
        private static void AddTimelineItem(RenderTreeBuilder builder, int sequence, Color color, RenderFragment details, string icon)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTimelineItem>(0);
            builder.AddAttribute(1, "Size", Size.Medium);
            builder.AddAttribute(2, "Variant", Variant.Filled);
            builder.AddAttribute(3, "Color", color);
            builder.AddAttribute(4, "ItemOpposite", details);
            builder.AddAttribute(5, "ItemDot", (RenderFragment)(dot =>
            {
                dot.OpenComponent<MudIcon>(0);
                dot.AddAttribute(1, "Icon", icon);
                dot.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits one MudText in its own region. The Style attribute is added only when a style is
        /// given; the gap in sequence numbers is allowed because sequences need only be constant
        /// and ascending.
        /// </summary>
        private static void AddText(RenderTreeBuilder builder, int sequence, Typo typo, string cssClass, string style, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "Typo", typo);
            builder.AddAttribute(2, "Class", cssClass);
            if (style != null)
            {
                builder.AddAttribute(3, "Style", style);
            }
            // AddContent writes the string as text, so values such as masterPO.Comments are
            // HTML-encoded rather than parsed as markup.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a small text-variant chip; the uppercase class changes only how the label is
        /// displayed, not the string itself.
        /// </summary>
        private static void AddChip(RenderTreeBuilder builder, int sequence, Color color, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddAttribute(1, "Variant", Variant.Text);
            builder.AddAttribute(2, "Size", Size.Small);
            builder.AddAttribute(3, "Color", color);
            builder.AddAttribute(4, "Class", "rounded-3 text-uppercase");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
