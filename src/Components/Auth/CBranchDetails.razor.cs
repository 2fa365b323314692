/*
 * Renders a heading and, when the bound registration carries a branch request, two rows of
 * required inputs for that branch: name and address, then location and contract start date. Each
 * input reads its value from the BranchRequest object and writes edits straight back into it
 * through a small lambda, so the parent that passed registerDTO sees the changes on that same
 * object. AddTextField builds the three text inputs from one template, and each call takes a block
 * of twelve sequence numbers that the call sites step over.
 */
using PelriRa.Client.Services.ClientBranchService;
using PelriRa.Shared.DTOs.AuthDTO;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;

namespace PelriRa.Client.Components.Auth
{
    public class CBranchDetails : ComponentBase
    {
        /// <summary>
        /// SVG inner markup, passed as AdornmentIcon and drawn at the start of a field.
        /// </summary>
        private const string StoreIcon = "<path d=\"M0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M18.36 9l.6 3H5.04l.6-3h12.72M20 4H4v2h16V4zm0 3H4l-1 5v2h1v6h10v-6h4v6h2v-6h1v-2l-1-5zM6 18v-4h6v4H6z\"/>";
        private const string LocationIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 4c1.93 0 5 1.4 5 5.15 0 2.16-1.72 4.67-5 7.32-3.28-2.65-5-5.17-5-7.32C7 5.4 10.07 4 12 4m0-2C8.73 2 5 4.46 5 9.15c0 3.12 2.33 6.41 7 9.85 4.67-3.44 7-6.73 7-9.85C19 4.46 15.27 2 12 2z\"/><path d=\"M12 7c-1.1 0-2 .9-2 2s.9 2 2 2a2 2 0 100-4zM5 20h14v2H5v-2z\"/>";
        private const string CalendarIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M19,8H5V6h14V8z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18 h-2v-2h2V18z\"/></g>";

        /// <summary>
        /// When the parent passes no value, this default instance keeps the BranchRequest check
        /// below from dereferencing null.
        /// </summary>
        [Parameter]
        public RegisterDTO registerDTO { get; set; } = new RegisterDTO();
        [Inject]
        private IClientBranchService ClientBranchService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex px-sm-10 justify-content-start flex-column mt-1 mb-8");
            builder.OpenComponent<MudText>(2);
            builder.AddComponentParameter(3, "Typo", Typo.h4);
            builder.AddComponentParameter(4, "Class", "fw-bold text-start");
            builder.AddComponentParameter(5, "Style", "letter-spacing: .5px; font-size: 20px!important; z-index: 5; color: #FFFEF9 ; font-family: 'Poppins'; font-weight: 500!important; border-bottom: 1px solid #DDFFCD; padding-bottom: 18px;");
            // The heading text is a nested fragment with its own sequence 7, kept apart from the
            // numbers used in the outer tree.
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(7, "\n        BRANCH DETAILS\n    ")));
            builder.CloseComponent();
            builder.CloseElement();

            // The heading still renders, but with no branch request the fields are skipped, so
            // none of the lambdas below close over a null branch.
            if (registerDTO.BranchRequest == null)
                return;

            // Captured by every value-changed lambda, so edits land on this exact object; if the
            // parent swaps in a new BranchRequest, the next render captures the new one.
            var branch = registerDTO.BranchRequest;

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-sm-flex gap-2");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "py-4 pl-sm-10 mt-n5 w-100");
            // The component takes sequence 12 and its parameters take 13 to 23, so the next markup
            // line starts at 24; the same arithmetic gives 27 to 38 before 39 and 43 to 54 before
            // 55.
            AddTextField(builder, 12, "Branch Name", StoreIcon, "Enter Branch Name", branch.BranchName, value => branch.BranchName = value);
            builder.CloseElement();
            builder.AddMarkupContent(24, "\n         ");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "py-4 pr-sm-10 mt-n5 w-100");
            AddTextField(builder, 27, "Branch Address", LocationIcon, "Enter Branch Address", branch.BranchAddress, value => branch.BranchAddress = value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "d-sm-flex gap-2");
            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "class", "py-4 pl-sm-10 mt-n5 w-100");
            AddTextField(builder, 43, "Branch Location", LocationIcon, "Enter Branch Location", branch.BranchLocation, value => branch.BranchLocation = value);
            builder.CloseElement();
            builder.AddMarkupContent(55, "\n         ");
            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "py-4 pr-sm-10 mt-n5 w-100");
            builder.OpenComponent<MudDatePicker>(58);
            builder.AddComponentParameter(59, "Class", "mb-5");
            builder.AddComponentParameter(60, "Label", "Start Of Contract");
            builder.AddComponentParameter(61, "Adornment", Adornment.Start);
            builder.AddComponentParameter(62, "AdornmentIcon", CalendarIcon);
            builder.AddComponentParameter(63, "HelperText", "Select Start of Contract");
            builder.AddComponentParameter(64, "Margin", Margin.Dense);
            builder.AddComponentParameter(65, "Variant", Variant.Outlined);
            builder.AddComponentParameter(66, "Required", true);
            // DateTime? keeps a contract start that has not been picked as null, and the callback
            // writes the picker's value back into the branch.
            builder.AddComponentParameter(67, "Date", branch.StartOfContract);
            builder.AddComponentParameter(68, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, (Action<DateTime?>)(value => branch.StartOfContract = value)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Sequences run from sequence to sequence + 11, so successive calls must be at least
        /// twelve apart to keep Blazor's diffing keys unique and stable across renders.
        /// </summary>
        private void AddTextField(RenderTreeBuilder builder, int sequence, string label, string icon, string helperText, string value, Action<string> valueChanged)
        {
            builder.OpenComponent<MudTextField<string>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Label", label);
            builder.AddComponentParameter(sequence + 2, "Adornment", Adornment.Start);
            // Immediate makes the field push its value on each keystroke rather than when it loses
            // focus.
            builder.AddComponentParameter(sequence + 3, "Immediate", true);
            builder.AddComponentParameter(sequence + 4, "AdornmentIcon", icon);
            builder.AddComponentParameter(sequence + 5, "Margin", Margin.Dense);
            builder.AddComponentParameter(sequence + 6, "HelperText", helperText);
            builder.AddComponentParameter(sequence + 7, "InputType", InputType.Text);
            builder.AddComponentParameter(sequence + 8, "Variant", Variant.Outlined);
            builder.AddComponentParameter(sequence + 9, "Required", true);
            builder.AddComponentParameter(sequence + 10, "Value", value);
            // With this as the receiver, Blazor re-renders this component after each change, so
            // the field shows the value just stored.
            builder.AddComponentParameter(sequence + 11, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.CloseComponent();
        }
    }
}
