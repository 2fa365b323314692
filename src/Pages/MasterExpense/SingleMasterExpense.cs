/*
 * Blazor page that builds its markup by hand with RenderTreeBuilder. When the route carries an Id
 * it shows a read-only view of an existing expense, and when it does not it shows an editable form
 * for a new one. OnInitializedAsync fills the breadcrumbs, and OnParametersSetAsync loads or
 * resets masterExpense while loadingProgress hides everything behind a progress bar. In the create
 * form the upload button hands back the picked file and a preview URL through
 * HandleFileDataChanged and SetImageUrl. HandleSubmit checks the amount and the receipt, uploads
 * the file, creates the expense and then clears the form.
 */
namespace PelriRa.Client.Pages.MasterExpense
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using PelriRa.Client.Components.ButtonContainer;
    using PelriRa.Client.Components.Header;
    using PelriRa.Client.Components.Progress;
    using PelriRa.Client.Services.ClientBlobStorageService;
    using PelriRa.Client.Services.ClientMasterExpenseService;
    using PelriRa.Client.Utilities;
    using PelriRa.Shared.Enums;
    using PelriRa.Shared.Models.MasterExpense;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using MudBlazor;

    /// <summary>
    /// Authorize joins the Roles string "POWERUSER, WAREHOUSE_ADMIN" on commas, so a user in either
    /// role may open the page.
    /// </summary>
    [Authorize(Roles = nameof(AuthRoles.POWERUSER) + ", " + nameof(AuthRoles.WAREHOUSE_ADMIN))]
    [Route("/single-expense")]
    [Route("/single-expense/{Id:int}")]
    public class SingleMasterExpense : ComponentBase
    {
        /// <summary>
        /// Bound from the route; it stays null on "/single-expense", and that null is what selects
        /// the create form in BuildRenderTree and a fresh model in OnParametersSetAsync.
        /// </summary>
        [Parameter] public int? Id { get; set; }
        [Inject] ModifiedSnackBar ModifiedSnackBar { get; set; }
        [Inject] IClientBlobStorageService ClientBlobStorageService { get; set; }
        [Inject] IClientMasterExpenseService ClientMasterExpenseService { get; set; }
        [Inject] NavigationManager NavigationManager { get; set; }
        private string mudFileName = string.Empty;
        private MasterExpense masterExpense = new MasterExpense();
        /// <summary>
        /// Starts true so the first render, before OnParametersSetAsync has a model, shows only the
        /// progress bar.
        /// </summary>
        private bool loadingProgress = true;


        /// <summary>
        /// Sent to SubmitEditButton on each render; HandleSubmit raises it while it works.
        /// </summary>
        public bool isLoading;
        /// <summary>
        /// The file picked in the upload button, set through HandleFileDataChanged; HandleSubmit
        /// uploads only when this is non-null.
        /// </summary>
        public IBrowserFile FileData;
        private List<BreadcrumbItem> _items = new List<BreadcrumbItem>();
        /// <summary>
        /// Preview URL from SetImageUrl; HandleSubmit treats an empty value as "no receipt chosen".
        /// </summary>
        public string ImgString = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While loading, the progress bar is the whole output and the method returns before
            // any form markup is built.
            if (loadingProgress)
            {
                builder.OpenComponent<ProgressBar>(0);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "Class", "pa-5 pa-xxl-10");

            builder.OpenComponent<MudText>(3);
            builder.AddAttribute(4, "Typo", Typo.h4);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, "EXPENSES")));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(7);
            builder.AddAttribute(8, "Items", _items);
            builder.AddAttribute(9, "Class", "ml-n2");
            builder.CloseComponent();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "mt-n10");
            builder.OpenComponent<BackButton>(12);
            builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create(this, BackNavigation));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "Class", "px-6 px-sm-13 py-3 pb-8 mt-5 container-parent");
            builder.AddAttribute(16, "style", "background: #fff");

            builder.OpenComponent<HeaderInfos>(17);
            builder.AddAttribute(18, "title", "EXPENSE");
            builder.CloseComponent();

            // A route Id gives the two-column read-only view (receipt image and locked fields); no
            // Id gives the single-column create form with upload and submit.
            if (Id is not null)
            {
                builder.OpenComponent<MudGrid>(19);
                builder.AddAttribute(20, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(21);
                    grid.AddAttribute(22, "xs", 12);
                    grid.AddAttribute(23, "sm", 4);
                    grid.AddAttribute(24, "Class", "text-center");
                    grid.AddAttribute(25, "ChildContent", (RenderFragment)(imageItem =>
                    {
                        if (Id is not null)
                        {
                            imageItem.OpenElement(26, "div");
                            imageItem.AddAttribute(27, "class", "mb-4");
                            // The wrapper div is still emitted when there is no receipt, so the
                            // image column keeps its margin even when empty.
                            if (!string.IsNullOrEmpty(masterExpense.ReceiptImage))
                            {
                                imageItem.OpenComponent<MudImage>(28);
                                imageItem.AddAttribute(29, "Src", masterExpense.ReceiptImage);
                                imageItem.AddAttribute(30, "Width", 300);
                                imageItem.AddAttribute(31, "Fluid", true);
                                imageItem.AddAttribute(32, "Elevation", 25);
                                imageItem.AddAttribute(33, "Class", "rounded-lg mt-3 mb-0");
                                imageItem.CloseComponent();
                            }
                            imageItem.CloseElement();
                        }
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(34);
                    grid.AddAttribute(35, "xs", 12);
                    grid.AddAttribute(36, "sm", 8);
                    grid.AddAttribute(37, "Class", "");
                    grid.AddAttribute(38, "ChildContent", (RenderFragment)(formItem =>
                    {
                        formItem.OpenElement(39, "div");
                        formItem.AddAttribute(40, "class", "mt-3");
                        formItem.OpenComponent<EditForm>(41);
                        formItem.AddAttribute(42, "Model", masterExpense);
                        formItem.AddAttribute(43, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSubmit));
                        // The EditContext argument is not used; only the inner builder, form,
                        // writes the fields.
                        formItem.AddAttribute(44, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                        {
                            form.OpenComponent<MudDatePicker>(45);
                            form.AddAttribute(46, "Class", "mb-5 mt-5");
                            form.AddAttribute(47, "PickerVariant", PickerVariant.Dialog);
                            form.AddAttribute(48, "Label", "Expense Date");
                            form.AddAttribute(49, "Variant", Variant.Outlined);
                            form.AddAttribute(50, "Margin", Margin.Dense);
                            // ReadOnly stops the user from picking a date here; the date is shown
                            // only in this view branch, and the create form has no date field at
                            // all.
                            form.AddAttribute(51, "ReadOnly", true);
                            form.AddAttribute(52, "Date", masterExpense.ExpenseDate);
                            form.AddAttribute(53, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => masterExpense.ExpenseDate = value));
                            form.CloseComponent();

                            AddCategorySelect(form, "mb-5");

                            // A null For expression and readOnly true mean these fields show
                            // values only, with no validation messages attached.
                            AddTextField(form, "Description", masterExpense.Description, value => masterExpense.Description = value,
                                null, InputType.Text, true, 5);

                            AddTextField(form, "Paid Company", masterExpense.PaidCompany, value => masterExpense.PaidCompany = value,
                                null, InputType.Text, true);

                            AddTextField(form, "Amount", masterExpense.Amount, value => masterExpense.Amount = value,
                                null, InputType.Number, true);

                            AddTextField(form, "Receipt No.", masterExpense.ReceiptNo, value => masterExpense.ReceiptNo = value,
                                null, InputType.Text, true);

                            AddTaxTypeGroup(form, true);
                        }));
                        formItem.CloseComponent();
                        formItem.CloseElement();
                    }));
                    grid.CloseComponent();
                }));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "class", "mt-3");
                builder.OpenComponent<EditForm>(56);
                builder.AddAttribute(57, "Model", masterExpense);
                builder.AddAttribute(58, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSubmit));
                builder.AddAttribute(59, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<FileUploadButton>(60);
                    // Keying on the model object means that once HandleSubmit swaps in a new
                    // MasterExpense, Blazor throws away this button instance and builds a new one
                    // instead of reusing its internal state.
                    form.SetKey(masterExpense);
                    form.AddAttribute(61, "Id", Id);
                    form.AddAttribute(62, "ObjectImg", masterExpense.ReceiptImage);
                    form.AddAttribute(63, "Title", "Receipt");
                    form.AddAttribute(64, "OnFileDataChanged", EventCallback.Factory.Create<IBrowserFile>(this, HandleFileDataChanged));
                    form.AddAttribute(65, "FileData", FileData);
                    // Passed as a plain delegate rather than an EventCallback, so calling it
                    // updates the fields without asking this page to re-render.
                    form.AddAttribute(66, "SetImageUrl", (Func<string, Task>)SetImageUrl);
                    form.CloseComponent();

                    // Checks the data annotations on MasterExpense before OnValidSubmit may run;
                    // the For expressions below are what let each field show its own messages.
                    form.OpenComponent<DataAnnotationsValidator>(67);
                    form.CloseComponent();

                    AddCategorySelect(form, "mb-5 mt-5");

                    // The For expression ties the field to the model property, so validation
                    // errors for Description appear under this field.
                    AddTextField(form, "Description", masterExpense.Description, value => masterExpense.Description = value,
                        () => masterExpense.Description, InputType.Text, false, 5);

                    AddTextField(form, "Paid Company", masterExpense.PaidCompany, value => masterExpense.PaidCompany = value,
                        () => masterExpense.PaidCompany, InputType.Text, false);

                    // T is inferred from Amount's type here, so the same helper binds a numeric
                    // field; InputType.Number also makes it add the step attribute.
                    AddTextField(form, "Amount", masterExpense.Amount, value => masterExpense.Amount = value,
                        () => masterExpense.Amount, InputType.Number, false);

                    AddTextField(form, "Receipt No.", masterExpense.ReceiptNo, value => masterExpense.ReceiptNo = value,
                        () => masterExpense.ReceiptNo, InputType.Text, false);

                    AddTaxTypeGroup(form, false);

                    form.OpenElement(68, "div");
                    form.AddAttribute(69, "class", "d-flex justify-content-end");
                    form.OpenComponent<SubmitEditButton>(70);
                    form.AddAttribute(71, "classes", "btn-submit submit-btn");
                    form.AddAttribute(72, "isLoading", isLoading);
                    form.AddAttribute(73, "title", "SUBMIT");
                    form.CloseComponent();
                    form.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            // Closes the container div opened for the header and form, then the padded outer div;
            // in the create branch the inner "mt-3" div has already been closed just above.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Shared by both branches. Value and ValueChanged bind to masterExpense.ExpenseCategories,
        /// so a choice is written straight into the model.
        /// </summary>
        private void AddCategorySelect(RenderTreeBuilder builder, string cssClass)
        {
            builder.OpenComponent<MudSelect<ExpenseCategories>>(0);
            builder.AddAttribute(1, "Class", cssClass);
            builder.AddAttribute(2, "Margin", Margin.Dense);
            builder.AddAttribute(3, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(4, "Label", "Expense Category");
            builder.AddAttribute(5, "Variant", Variant.Outlined);
            builder.AddAttribute(6, "Value", masterExpense.ExpenseCategories);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<ExpenseCategories>(this, value => masterExpense.ExpenseCategories = value));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(items =>
            {
                // One select item for each ExpenseCategories value, in the order Enum.GetValues
                // returns (sorted by underlying value); the item text comes from MudSelectItem's
                // default display of the value.
                foreach (ExpenseCategories e in Enum.GetValues(typeof(ExpenseCategories)))
                {
                    items.OpenComponent<MudSelectItem<ExpenseCategories>>(9);
                    items.AddAttribute(10, "Value", e);
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Generic so one helper can bind both text and numeric model properties through
        /// MudTextField&lt;T&gt;. Optional pieces are added only when asked for: Lines when lines
        /// has a value (Description uses 5), For when forExpression is non-null, ReadOnly only when
        /// readOnly is true. setValue becomes the ValueChanged callback, so each edit writes back
        /// into masterExpense.
        /// </summary>
        private void AddTextField<T>(RenderTreeBuilder builder, string label, T value, Action<T> setValue,
            Expression<Func<T>> forExpression, InputType inputType, bool readOnly, int? lines = null)
        {
            builder.OpenComponent<MudTextField<T>>(0);
            builder.AddAttribute(1, "Class", "mb-5");
            builder.AddAttribute(2, "Label", label);
            if (lines.HasValue)
            {
                builder.AddAttribute(3, "Lines", lines.Value);
            }
            if (forExpression is not null)
            {
                builder.AddAttribute(4, "For", forExpression);
            }
            builder.AddAttribute(5, "InputType", inputType);
            builder.AddAttribute(6, "Variant", Variant.Outlined);
            builder.AddAttribute(7, "Margin", Margin.Dense);
            if (readOnly)
            {
                builder.AddAttribute(8, "ReadOnly", true);
            }
            builder.AddAttribute(9, "Value", value);
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            // Added as an extra attribute for number inputs so the browser steps in cents; for
            // example 12.34 is accepted, while the default step of 1 would flag it.
            if (inputType == InputType.Number)
            {
                builder.AddAttribute(11, "step", "0.01");
            }
            builder.CloseComponent();
        }

        /// <summary>
        /// Radio group bound to masterExpense.TaxType. The read-only variant also gets the "mb-5"
        /// class, and the editable one is left without a class.
        /// </summary>
        private void AddTaxTypeGroup(RenderTreeBuilder builder, bool readOnly)
        {
            builder.OpenComponent<MudRadioGroup<TaxType>>(0);
            if (readOnly)
            {
                builder.AddAttribute(1, "Class", "mb-5");
                builder.AddAttribute(2, "ReadOnly", true);
            }
            builder.AddAttribute(3, "Value", masterExpense.TaxType);
            builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<TaxType>(this, value => masterExpense.TaxType = value));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(radios =>
            {
                foreach (TaxType tax in Enum.GetValues(typeof(TaxType)))
                {
                    radios.OpenComponent<MudRadio<TaxType>>(6);
                    radios.AddAttribute(7, "Value", tax);
                    // AddContent renders the enum value's ToString, so each radio's label is the
                    // TaxType member name.
                    radios.AddAttribute(8, "ChildContent", (RenderFragment)(radio => radio.AddContent(9, tax)));
                    radios.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Breadcrumbs depend only on Id. For Id 7 the trail is Expense / Manage (linking to the
        /// list) / 7, and with no Id it is Expense / Add Expense.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            if (Id.HasValue)
            {
                _items = new List<BreadcrumbItem>
            {
                new BreadcrumbItem("Expense", "#", disabled: true),
                new BreadcrumbItem("Manage", "/all-expense", disabled: false),
                new BreadcrumbItem($"{Id}","#", disabled: true)
            };
            }
            else
            {
                _items = new List<BreadcrumbItem>
            {
                new BreadcrumbItem("Expense", "#", disabled: true),
                new BreadcrumbItem("Add Expense", "/single-expense", disabled: false)
            };
            }

            // ALWAYS CALL THIS SO THAT HE CAN GET ALL EXPENSE CATEGORY
            await ClientMasterExpenseService.GetAllExpenseCategory();
        }

        /// <summary>
        /// Runs on each parameter set, including a move from "/single-expense/7" to
        /// "/single-expense" on the same component, so the model is reloaded or reset every time.
        /// Blazor renders while GetSingleExpense is still awaited, and because loadingProgress is
        /// true at that point, only the progress bar shows during the fetch.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            loadingProgress = true;
            switch (Id)
            {
                case null:
                    {
                        mudFileName = "UPLOAD IMAGE";
                        masterExpense = new MasterExpense();
                    }
                    break;

                default:
                    {
                        mudFileName = "RE-UPLOAD IMAGE";
                        masterExpense = await ClientMasterExpenseService.GetSingleExpense(Id.Value);
                    }
                    break;
            }

            loadingProgress = false;
        }


        /// <summary>
        /// Writes the URL into both the model and ImgString; only ImgString is checked by
        /// HandleSubmit.
        /// </summary>
        private async Task SetImageUrl(string imageUrl)
        {
            masterExpense.ReceiptImage = imageUrl;
            ImgString = imageUrl;
        }
        /// <summary>
        /// Only stores the file; the upload itself waits until HandleSubmit.
        /// </summary>
        public async Task HandleFileDataChanged(IBrowserFile fileData)
        {
            FileData = fileData;
        }


        /// <summary>
        /// Runs after DataAnnotationsValidator passes. Order: reject a non-positive amount, reject
        /// a missing receipt preview, then upload and create. For example, an amount of 25.50 with
        /// a chosen file uploads it, saves the expense with the returned image value and resets the
        /// form. An amount of 0 stops at the first check with a warning.
        /// </summary>
        private async Task HandleSubmit()
        {
            loadingProgress = true;
            isLoading = true;

            // Zero or negative amounts (for example 0 or -5) stop here before anything is
            // uploaded.
            if (masterExpense.Amount <= decimal.Zero)
            {
                loadingProgress = false;
                isLoading = false;
                // Clears both flags and re-renders before the warning, so the form comes back from
                // behind the progress bar.
                StateHasChanged();
                ModifiedSnackBar.ShowMessage("Invalid amount value.", MudBlazor.Severity.Warning);
                return;
            }

            // A receipt counts as chosen only once SetImageUrl has given a non-empty preview URL.
            if (string.IsNullOrEmpty(ImgString))
            {
                loadingProgress = false;
                isLoading = false;
                StateHasChanged();
                ModifiedSnackBar.ShowMessage("Receipt is required.", MudBlazor.Severity.Warning);
                return;
            }


            if (FileData is not null)
            {
                // The upload result decides everything below: a non-empty string means success,
                // and an empty one skips creating the expense, so the form keeps its entered
                // values.
                var fileResult = await ClientBlobStorageService.UploadExpense(FileData);
                if (!string.IsNullOrEmpty(fileResult))
                {
                    loadingProgress = false;
                    isLoading = false;
                    // Flags are cleared and the page re-rendered before CreateExpense is awaited,
                    // so the form is visible again while the save is still running.
                    StateHasChanged();

                    // The stored receipt becomes the value returned by the upload, replacing the
                    // preview URL that SetImageUrl put there.
                    masterExpense.ReceiptImage = fileResult;
                    await ClientMasterExpenseService.CreateExpense(masterExpense);
                    // A fresh model, file and ImgString clear the form for the next entry; the
                    // upload button is keyed on the model, so it starts again empty too.
                    masterExpense = new MasterExpense();
                    FileData = null;
                    ImgString = string.Empty;
                }
            }

            // Reached after a save, after an empty upload result, or when there was no FileData;
            // Blazor re-renders once the handler finishes, which shows the cleared flags.
            loadingProgress = false;
            isLoading = false;
        }

        // Function to navigate back to the expense list
        public void BackNavigation()
        {
            // forceLoad false keeps the move to the expense list client-side, without a full page
            // reload.
            NavigationManager.NavigateTo("/all-expense", forceLoad: false);
        }
    }
}
