/*
 * Builds a dialog for editing the count of one product's ingredient entry. It shows the product
 * name, looked up in ProductNames by the entry's MasterProductId, and a numeric field between
 * decrease and increase buttons built by CountButton. An EDIT button is wired to UpdateProduct.
 * The count lives only on the IngredientsDTO parameter, which the field, both buttons and
 * UpdateProduct read and write directly. UpdateProduct rejects counts of zero or less with a
 * snackbar warning; otherwise it replaces the DTO with a fresh one and closes the dialog.
 */
using System.Linq.Expressions;
using PelriRa.Client.Services.ClientAuthService;
using PelriRa.Client.Services.ClientBlobStorageService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.MenuItemDTO;
using PelriRa.Shared.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using PelriRa.Shared.Enums;

namespace PelriRa.Client.Components.Dialog
{
    [Authorize]
    public class CEditProduct : ComponentBase
    {
        [Inject] ModifiedSnackBar ModifiedSnackBar { get; set; }
        [Inject] IClientBlobStorageService ClientBlobStorageService { get; set; }
        [Inject] IClientAuthService ClientAuthService { get; set; }
        [CascadingParameter] MudDialogInstance MudDialog { get; set; } = new MudDialogInstance();
        [Parameter] public Dictionary<int, string> ProductNames { get; set; } = new Dictionary<int, string>();
        [Parameter] public IngredientsDTO IngredientsDTO { get; set; } = new IngredientsDTO();

        /// <summary>
        /// While true, the EDIT button is disabled and shows a spinner in place of its label.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Emitted as the first markup of the render. It hides the browser spin buttons on number
        /// inputs, centers input text, and styles the outlined fields and the count and EDIT
        /// buttons.
        /// </summary>
        private const string DialogStyles = "<style>\n\n    /* Chrome, Safari, Edge, Opera */\n    input::-webkit-outer-spin-button,\n    input::-webkit-inner-spin-button {\n        -webkit-appearance: none;\n        margin: 0;\n    }\n\n    /* Firefox */\n    input[type=number] {\n        -moz-appearance: textfield;\n    }\n    .mud-input.mud-input-outlined {\n        background: white !important;\n        border-radius: 5px !important;\n    }\n\n    .mud-input.mud-input-outlined.mud-input-adorned-end {\n        background: white !important;\n        border-radius: 5px !important;\n    }\n\n    .prod-btn {\n        border-radius: 8px !important;\n        background: #00A850 !important;\n    }\n\n    input {\n        text-align: center;\n    }\n\n    .product-qty{\n        text-align: center !important;\n    }\n    .add-btn1 {\n        font-family: 'Poppins' !important;\n        color: #FBFFFD !important;\n        background: #00A850 !important;\n        height: 40px;\n        border-radius: 9px;\n        font-weight: 400;\n        font-size: 13px !important;\n        height: 35px;\n    }\n\n        .add-btn1:hover {\n            background: #049248 !important;\n        }\n</style>\n\n";

        /// <summary>
        /// SVG path markup used as icon content for the count buttons: RemoveIcon goes on the
        /// Decrease button and AddIcon on the Increase button.
        /// </summary>
        private const string RemoveIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13H5v-2h14v2z\"/>";
        private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, DialogStyles);
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "text-center mt-0 pb-6");
            // With a null DTO only the empty outer div renders, so nothing inside it can
            // dereference the DTO.
            if (IngredientsDTO != null)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "d-flex flex-column px-3 px-sm-7 mt-3 ");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "d-flex flex-column justify-content-center");
                builder.OpenComponent<MudText>(7);
                builder.AddComponentParameter(8, "Typo", Typo.h4);
                builder.AddComponentParameter(9, "Class", "mt-3 text-uppercase align-items-center");
                builder.AddComponentParameter(10, "Style", "font-size: 17px!important; font-family: 'Poppins'!important; font-weight: 600!important;");
                // MasterProductId must be a key of ProductNames, or the Dictionary indexer throws
                // KeyNotFoundException during rendering.
                builder.AddAttribute(11, "ChildContent", (RenderFragment)(name => name.AddContent(12, ProductNames[IngredientsDTO.MasterProductId])));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenComponent<MudText>(13);
                builder.AddComponentParameter(14, "Typo", Typo.h4);
                builder.AddComponentParameter(15, "Class", "mt-5");
                builder.AddComponentParameter(16, "Style", "font-size: 14px!important; color: #97A5B4!important; font-family: 'Poppins'!important; font-weight: 400!important;");
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(label => label.AddMarkupContent(18, "\n                    ENTER COUNT\n                ")));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "d-flex justify-content-center align-items-center mt-3");
                builder.AddContent(21, CountButton("Decrease", RemoveIcon, "py-2 mr-2 prod-btn mt-1", DecrementCount));

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "style", "width: 80px;");
                builder.OpenComponent<MudTextField<int>>(24);
                builder.AddComponentParameter(25, "Class", "w-100 product-qty");
                // For ties the field to IngredientsDTO.Count so MudBlazor can use it for
                // validation. Value together with ValueChanged forms a manual two-way binding to
                // the same property.
                builder.AddComponentParameter(26, "For", (Expression<Func<int>>)(() => IngredientsDTO.Count));
                builder.AddComponentParameter(27, "Adornment", Adornment.End);
                builder.AddComponentParameter(28, "InputType", InputType.Number);
                builder.AddComponentParameter(29, "Variant", Variant.Outlined);
                builder.AddComponentParameter(30, "Margin", Margin.Dense);
                // Immediate pushes each keystroke through ValueChanged instead of waiting for
                // blur, so Count is already current when EDIT is clicked right after typing.
                // Typing can still enter a negative number, which the decrease button alone never
                // reaches; UpdateProduct's check covers that case.
                builder.AddComponentParameter(31, "Immediate", true);
                builder.AddComponentParameter(32, "Value", IngredientsDTO.Count);
                builder.AddComponentParameter(33, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => IngredientsDTO.Count = value));
                builder.CloseComponent();
                builder.CloseElement();

                builder.AddContent(34, CountButton("Increase", AddIcon, "py-2 ml-2 prod-btn mt-1", IncrementCount));
                builder.CloseElement();

                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "d-flex justify-content-end align-items-center mt-2");
                builder.OpenComponent<MudButton>(37);
                builder.AddComponentParameter(38, "Class", "add-btn1");
                builder.AddComponentParameter(39, "Variant", Variant.Filled);
                // The method group becomes an EventCallback with this component as receiver, so
                // the component re-renders after the click handler runs.
                builder.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateProduct));
                builder.AddComponentParameter(41, "Disabled", isLoading);
                builder.AddComponentParameter(42, "Size", Size.Large);
                builder.AddComponentParameter(43, "DropShadow", false);
                builder.AddAttribute(44, "ChildContent", (RenderFragment)(button =>
                {
                    if (!isLoading)
                    {
                        button.OpenComponent<MudText>(45);
                        button.AddAttribute(46, "ChildContent", (RenderFragment)(text => text.AddContent(47, "EDIT")));
                        button.CloseComponent();
                    }
                    else
                    {
                        button.OpenComponent<MudProgressCircular>(48);
                        button.AddComponentParameter(49, "Color", Color.Primary);
                        button.AddComponentParameter(50, "Size", Size.Small);
                        button.AddComponentParameter(51, "Indeterminate", true);
                        button.CloseComponent();
                    }
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps one MudIconButton in a right-placed tooltip with an arrow. The Action is turned
        /// into an EventCallback with this component as receiver, so after IncrementCount or
        /// DecrementCount runs, the component re-renders and the field shows the new Count.
        /// </summary>
        private RenderFragment CountButton(string tooltip, string icon, string cssClass, Action onClick) => builder =>
        {
            builder.OpenComponent<MudTooltip>(0);
            builder.AddComponentParameter(1, "Text", tooltip);
            builder.AddComponentParameter(2, "Placement", Placement.Right);
            builder.AddComponentParameter(3, "Arrow", true);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudIconButton>(5);
                content.AddComponentParameter(6, "Icon", icon);
                content.AddComponentParameter(7, "Class", cssClass);
                content.AddComponentParameter(8, "Variant", Variant.Filled);
                content.AddComponentParameter(9, "Color", Color.Error);
                content.AddComponentParameter(10, "Size", Size.Medium);
                content.AddComponentParameter(11, "DropShadow", false);
                content.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        };

        void Cancel()
        {
            MudDialog.Cancel();
        }

        void UpdateProduct()
        {
            // Zero is rejected along with negatives. For example, after decreasing 1 to 0, a click
            // on EDIT only shows the warning and the dialog stays open.
            if (IngredientsDTO.Count <= 0)
            {
                ModifiedSnackBar.ShowMessage("Please enter a valid qty.", Severity.Warning);
                return;
            }

            // The parameter is replaced with a new empty DTO, and Close is then called without a
            // result value.
            IngredientsDTO = new IngredientsDTO();
            MudDialog.Close();
        }
        
        void IncrementCount()
        {
            // No upper limit is enforced here.
            IngredientsDTO.Count++;
        }

        void DecrementCount()
        {
            // Floors the button-driven count at 0: from 1 a click gives 0, and from 0 it stays 0.
            if (IngredientsDTO.Count > 0)
            {
                IngredientsDTO.Count--;
            }
        }
    }
}
