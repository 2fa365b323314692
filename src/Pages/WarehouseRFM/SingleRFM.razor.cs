/*
 * Renders a page that either creates a warehouse RFM entry or edits an existing one, chosen by
 * whether the route carries an integer id. The render tree is built by hand: BuildRenderTree shows
 * only a progress bar while loadingProgress is set, and otherwise a heading, breadcrumbs and an
 * EditForm whose body BuildFormContent fills with upload buttons, selects and fields that write
 * straight into set_rfm. Selected photos collect in files and rotten_files. On submit,
 * HandleSubmit checks the inputs, turns the lists into multipart forms, uploads them through the
 * blob storage service and saves set_rfm with the returned image URLs through the warehouse
 * service. In edit mode OnParametersSetAsync first loads the entry and seeds set_rfm from it.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.ButtonContainer.Delivery;
using PelriRa.Client.Components.Header;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Services.ClientBlobStorageService;
using PelriRa.Client.Services.ClientWarehouseService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.WarehouseDTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PelriRa.Client.Pages.WarehouseRFM
{
    /// <summary>
    /// Only users in one of the two listed roles reach the page. The int constraint means a
    /// non-numeric id matches neither route, and plain /single-rfm leaves Id null, which selects
    /// create mode everywhere below.
    /// </summary>
    [Authorize(Roles = "POWERUSER, WAREHOUSE_ADMIN")]
    [Route("/single-rfm")]
    [Route("/single-rfm/{id:int}")]
    public class SingleRFM : ComponentBase
    {
        /// <summary>
        /// Null means create mode and a value means edit mode; rendering, breadcrumbs, loading and
        /// submit all branch on Id.HasValue.
        /// </summary>
        [Parameter]
        public int? Id { get; set; }

        [Inject]
        private ModifiedSnackBar ModifiedSnackBar { get; set; } = default!;

        [Inject]
        private IClientBlobStorageService ClientBlobStorageService { get; set; } = default!;

        [Inject]
        private IClientWarehouseService ClientWarehouseService { get; set; } = default!;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;

        /// <summary>
        /// The model bound to the form and sent on save; the ValueChanged callbacks assign its
        /// properties directly, and HandleSubmit adds the image URL lists before sending it.
        /// </summary>
        private RFMDTO set_rfm = new();

        /// <summary>
        /// Field-by-field copy of the entry as loaded in edit mode.
        /// </summary>
        private GetRFMDTO get_rfm = new();

        /// <summary>
        /// Passed to both submit buttons and true only while HandleSubmit runs.
        /// </summary>
        public bool isLoading = false;

        /// <summary>
        /// Starts true, so the first render, made before OnParametersSetAsync finishes, shows only
        /// the progress bar; HandleSubmit raises it again for the length of a submit.
        /// </summary>
        private bool loadingProgress = true;

        /// <summary>
        /// Multipart body for the raw or peeled photos, rebuilt from files just before each upload.
        /// </summary>
        private MultipartFormDataContent content = new MultipartFormDataContent();

        /// <summary>
        /// Multipart body for rotten photos, rebuilt from rotten_files in edit mode only.
        /// </summary>
        private MultipartFormDataContent rottenContent = new MultipartFormDataContent();

        /// <summary>
        /// Filled by HandleFilesSelected and read at submit.
        /// </summary>
        private List<IBrowserFile> files = new List<IBrowserFile>();

        private List<IBrowserFile> rotten_files = new List<IBrowserFile>();

        /// <summary>
        /// 5242880 bytes is 5 × 1024 × 1024, that is 5 MB; it caps each stream opened for upload
        /// and is the size limit in isImageValid.
        /// </summary>
        long maxFileSize = 5242880;

        /// <summary>
        /// URLs returned by the raw photo upload in create mode, copied into set_rfm.ImageRaws.
        /// </summary>
        List<string> imgs = new List<string>();

        /// <summary>
        /// Breadcrumb trail, set once in OnInitialized from Id.
        /// </summary>
        private List<BreadcrumbItem> _items = new();

        /// <summary>
        /// Sequence numbers are fixed per source position so Blazor's diff can match frames between
        /// renders. The early return gives the progress bar sequence 0 and skips the rest of the
        /// tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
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
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(heading => heading.AddContent(6, "WAREHOUSE")));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(7);
            builder.AddAttribute(8, "Items", _items);
            builder.AddAttribute(9, "Class", "ml-n2");
            builder.CloseComponent();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "mt-n10");
            builder.OpenComponent<BackButton>(12);
            // BackNavigation is bound as an EventCallback, so this component re-renders after the
            // click is handled.
            builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create(this, BackNavigation));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "Class", "px-6 px-sm-13 py-3 pb-8 mt-5 container-parent");
            builder.AddAttribute(16, "style", "background: #fff");

            builder.OpenComponent<HeaderInfos>(17);
            builder.AddAttribute(18, "title", "RFM");
            builder.CloseComponent();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "mt-3");
            // HandleSubmit runs only through OnValidSubmit, after the form's EditContext has
            // validated set_rfm.
            builder.OpenComponent<EditForm>(21);
            builder.AddAttribute(22, "Model", set_rfm);
            builder.AddAttribute(23, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleSubmit));
            // The EditContext argument is ignored; the curried lambda turns BuildFormContent into
            // the RenderFragment the EditForm expects, and the content reads set_rfm directly.
            builder.AddAttribute(24, "ChildContent", (RenderFragment<EditContext>)(context => form => BuildFormContent(form)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// In create mode it offers one upload button for raw fruit and the raw weight field; in
        /// edit mode it offers peeled and rotten upload buttons side by side and the peeled weight
        /// field. Location, batch name, person in charge and description appear in both modes.
        /// </summary>
        private void BuildFormContent(RenderTreeBuilder builder)
        {
            if (!Id.HasValue)
            {
                // Create mode uses sequences 0 to 2 and edit mode 3 and 4, so the diff treats the
                // single button and the grid as different frames.
                builder.OpenComponent<DeliveryListUploadButton>(0);
                builder.AddAttribute(1, "title", "raw fruit");
                builder.AddAttribute(2, "OnFilesSelected", EventCallback.Factory.Create<IReadOnlyList<IBrowserFile>>(this, HandleFilesSelected));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudGrid>(3);
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(grid =>
                {
                    // AddUploadItem takes four sequences from its start value, so starts of 0 and
                    // 10 keep the two items from overlapping.
                    AddUploadItem<DeliveryListUploadButton>(grid, 0, "peeled fruit", HandleFilesSelected);
                    AddUploadItem<RottenListUploadButton>(grid, 10, "rotten fruit", HandleRottenFilesSelected);
                }));
                builder.CloseComponent();
            }

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-block d-sm-flex align-items-center w-100 my-5");

            // Location is not marked required on the field; HandleSubmit rejects an empty Location
            // in create mode only.
            builder.OpenComponent<MudSelect<string>>(7);
            builder.AddAttribute(8, "Label", "Location");
            builder.AddAttribute(9, "Class", "mr-0 mr-sm-2 mb-5 mb-sm-0");
            builder.AddAttribute(10, "Variant", Variant.Outlined);
            builder.AddAttribute(11, "Margin", Margin.Dense);
            builder.AddAttribute(12, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(13, "Value", set_rfm.Location);
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { set_rfm.Location = value; }));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)(options =>
            {
                // AddSelectItem uses sequence and sequence+1, hence the steps of two.
                AddSelectItem(options, 0, "Farm");
                AddSelectItem(options, 2, "Warehouse");
            }));
            builder.CloseComponent();

            // Like Location, an empty batch name is refused only by HandleSubmit and only in
            // create mode.
            builder.OpenComponent<MudSelect<string>>(16);
            builder.AddAttribute(17, "Label", "Batch Name");
            builder.AddAttribute(18, "Variant", Variant.Outlined);
            builder.AddAttribute(19, "Margin", Margin.Dense);
            builder.AddAttribute(20, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(21, "Value", set_rfm.BatchName);
            builder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { set_rfm.BatchName = value; }));
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(options =>
            {
                AddSelectItem(options, 0, "AVOCADO");
                AddSelectItem(options, 2, "BUKO");
                AddSelectItem(options, 4, "DURIAN");
                AddSelectItem(options, 6, "GUYABANO");
                AddSelectItem(options, 8, "MANGO");
            }));
            builder.CloseComponent();

            builder.CloseElement();

            // For links this field to set_rfm.PersonInCharge in the EditContext, which the
            // Required check relies on.
            builder.OpenComponent<MudTextField<string>>(24);
            builder.AddAttribute(25, "Class", "mb-5");
            builder.AddAttribute(26, "Label", "Person In Charge");
            builder.AddAttribute(27, "For", (Expression<Func<string>>)(() => set_rfm.PersonInCharge));
            builder.AddAttribute(28, "InputType", InputType.Text);
            builder.AddAttribute(29, "Variant", Variant.Outlined);
            builder.AddAttribute(30, "Margin", Margin.Dense);
            builder.AddAttribute(31, "Required", true);
            builder.AddAttribute(32, "Value", set_rfm.PersonInCharge);
            builder.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { set_rfm.PersonInCharge = value; }));
            builder.CloseComponent();

            if (!Id.HasValue)
            {
                // AddWeightField uses sequence to sequence+13. Starting at 40 gives 40-53 and
                // starting at 60 gives 60-73, and both ranges stay below the description field at
                // 80.
                AddWeightField(builder, 40, "Weight (MAY BALAT)", () => set_rfm.WeightRaw, set_rfm.WeightRaw, value => { set_rfm.WeightRaw = value; });
            }
            else
            {
                AddWeightField(builder, 60, "Weight (NABALATAN)", () => set_rfm.WeightPeeled, set_rfm.WeightPeeled, value => { set_rfm.WeightPeeled = value; });
            }

            // Sequences 80 to 89 lie above both weight-field ranges.
            builder.OpenComponent<MudTextField<string>>(80);
            builder.AddAttribute(81, "Class", "mb-5");
            builder.AddAttribute(82, "Lines", 5);
            builder.AddAttribute(83, "Label", "Description﹙optional﹚");
            builder.AddAttribute(84, "For", (Expression<Func<string>>)(() => set_rfm.Description));
            builder.AddAttribute(85, "InputType", InputType.Text);
            builder.AddAttribute(86, "Variant", Variant.Outlined);
            builder.AddAttribute(87, "Margin", Margin.Dense);
            builder.AddAttribute(88, "Value", set_rfm.Description);
            builder.AddAttribute(89, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { set_rfm.Description = value; }));
            builder.CloseComponent();

            builder.OpenElement(90, "div");
            builder.AddAttribute(91, "class", "d-flex justify-content-end");
            // The two buttons use separate sequence ranges, 92 to 95 and 96 to 99, and differ only
            // in CSS class and title.
            if (!Id.HasValue)
            {
                builder.OpenComponent<SubmitEditButton>(92);
                builder.AddAttribute(93, "classes", "btn-submit submit-btn");
                builder.AddAttribute(94, "isLoading", isLoading);
                builder.AddAttribute(95, "title", "SUBMIT");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<SubmitEditButton>(96);
                builder.AddAttribute(97, "classes", "btn-submit edit-btn");
                builder.AddAttribute(98, "isLoading", isLoading);
                builder.AddAttribute(99, "title", "EDIT");
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps an upload button of type TButton in a grid item that spans all 12 columns on
        /// extra-small screens and 6 from small up. The inner fragment numbers from 0 because the
        /// grid item renders it with its own builder.
        /// </summary>
        private void AddUploadItem<TButton>(RenderTreeBuilder builder, int sequence, string title, Action<IReadOnlyList<IBrowserFile>> onFilesSelected) where TButton : IComponent
        {
            builder.OpenComponent<MudItem>(sequence);
            builder.AddAttribute(sequence + 1, "xs", 12);
            builder.AddAttribute(sequence + 2, "sm", 6);
            builder.AddAttribute(sequence + 3, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<TButton>(0);
                item.AddAttribute(1, "title", title);
                // The Action is wrapped in an EventCallback bound to this component, so the page
                // re-renders after each selection.
                item.AddAttribute(2, "OnFilesSelected", EventCallback.Factory.Create<IReadOnlyList<IBrowserFile>>(this, onFilesSelected));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders one option whose value is also its shown text; it takes two sequences, sequence
        /// and sequence+1.
        /// </summary>
        private static void AddSelectItem(RenderTreeBuilder builder, int sequence, string value)
        {
            builder.OpenComponent<MudSelectItem<string>>(sequence);
            builder.AddAttribute(sequence + 1, "Value", value);
            builder.CloseComponent();
        }

        /// <summary>
        /// This renders a required numeric weight field in kilos bound through onChanged. It uses
        /// fourteen sequence numbers, from sequence to sequence+13.
        /// </summary>
        private void AddWeightField(RenderTreeBuilder builder, int sequence, string label, Expression<Func<decimal>> field, decimal value, Action<decimal> onChanged)
        {
            builder.OpenComponent<MudTextField<decimal>>(sequence);
            builder.AddAttribute(sequence + 1, "Class", "mb-5");
            builder.AddAttribute(sequence + 2, "Label", label);
            builder.AddAttribute(sequence + 3, "For", field);
            builder.AddAttribute(sequence + 4, "InputType", InputType.Number);
            builder.AddAttribute(sequence + 5, "Variant", Variant.Outlined);
            builder.AddAttribute(sequence + 6, "Margin", Margin.Dense);
            builder.AddAttribute(sequence + 7, "Adornment", Adornment.End);
            builder.AddAttribute(sequence + 8, "AdornmentText", "KILO'S");
            builder.AddAttribute(sequence + 9, "AdornmentColor", Color.Info);
            builder.AddAttribute(sequence + 10, "Required", true);
            builder.AddAttribute(sequence + 11, "Value", value);
            // onChanged writes the chosen property of set_rfm, while value was read when the tree
            // was built, so the field shows what set_rfm held at that render.
            builder.AddAttribute(sequence + 12, "ValueChanged", EventCallback.Factory.Create<decimal>(this, onChanged));
            builder.AddAttribute(sequence + 13, "step", "0.01");
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs once for this component instance, before the first OnParametersSetAsync. Warehouse
        /// and the current entry are disabled crumbs; for Id 7 the trail reads Warehouse / Manage /
        /// 7, with Manage linking to the list.
        /// </summary>
        protected override void OnInitialized()
        {
            if (Id.HasValue)
            {
                _items = new List<BreadcrumbItem>
                {
                    new BreadcrumbItem("Warehouse", href: "#", disabled: true),
                    new BreadcrumbItem("Manage", href: "/all-rfms"),
                    new BreadcrumbItem($"{Id}", href: "#", disabled: true)
                };
            }
            else
            {
                _items = new List<BreadcrumbItem>
                {
                    new BreadcrumbItem("Warehouse", href: "#", disabled: true),
                    new BreadcrumbItem("Add Entry", href: "/single-rfm")
                };
            }

        }

        /// <summary>
        /// Runs each time parameters are set. When the service returns null, set_rfm and get_rfm
        /// keep their earlier values and the form still appears.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            loadingProgress = true;
            if (Id.HasValue)
            {
                var response = await ClientWarehouseService.GetSingleRFM(Id.Value);
                if (response is not null)
                {
                    get_rfm = response;
                    get_rfm = new GetRFMDTO
                    {
                        Id = response.Id,
                        BatchName = response.BatchName,
                        PersonInCharge = response.PersonInCharge,
                        Description = response.Description,
                        WeightRaw = response.WeightRaw,
                        WeightPeeled = response.WeightPeeled,
                        Location = response.Location
                    };

                    // Only location and the text fields are copied into the form model; WeightRaw
                    // and WeightPeeled are not, so the peeled weight field starts from what a new
                    // RFMDTO holds and must be entered again.
                    set_rfm = new RFMDTO
                    {
                        Location = response.Location,
                        BatchName= response.BatchName,
                        PersonInCharge = response.PersonInCharge,
                        Description = response.Description
                    };
                    
                }
            }
                // Cleared in both modes, also after a null response, so the form takes the place
                // of the progress bar.
                loadingProgress = false;
        }


        /// <summary>
        /// Create mode requires a batch name, a location, a raw weight above zero and at least one
        /// raw photo, then uploads the photos and creates the entry with their URLs. Edit mode
        /// requires a peeled weight above zero and at least one peeled photo, then uploads peeled
        /// and any rotten photos and updates entry Id. Each early return still passes through the
        /// finally block.
        /// </summary>
        private async Task HandleSubmit()
        {
            // Setting loadingProgress swaps the whole page for the progress bar while uploads run;
            // the page re-renders once the handler first awaits.
            loadingProgress = true;
            isLoading = true;

            try
            {
                if (Id == null)
                {
                    // Checked in this order, so with both batch name and location empty only the
                    // batch name message appears.
                    if(string.IsNullOrEmpty(set_rfm.BatchName))
                    {
                        loadingProgress = false;
                        isLoading = false;
                        ModifiedSnackBar.ShowMessage("Batch Name is required.", Severity.Warning);
                        return;
                    }
                    if (string.IsNullOrEmpty(set_rfm.Location))
                    {
                        loadingProgress = false;
                        isLoading = false;
                        ModifiedSnackBar.ShowMessage("Location is required.", Severity.Warning);
                        return;
                    }

                    // Zero and negative weights are refused; for example 0.00 shows the error and
                    // nothing is uploaded.
                    if (set_rfm.WeightRaw <= 0)
                    {
                        loadingProgress = false;
                        isLoading = false;
                        ModifiedSnackBar.ShowMessage("Please input a valid weight.", Severity.Error);
                        return;
                    }

                    // Opens a stream for every selected file before the empty-list check below.
                    TransferImageToMultiContentForm();

                    // The list pattern [] matches only an empty list.
                    if (files is [])
                    {
                        loadingProgress = false;
                        isLoading = false;
                        ModifiedSnackBar.ShowMessage("Raw image is required.", Severity.Error);
                        return;
                    }
                    if (files.Count > 0)
                    {
                        // If the upload returns no URLs, CreateRFM is not called and no message is
                        // shown, and the form stays as filled.
                        imgs = await ClientBlobStorageService.UploadRawRFM(content);
                        if (imgs.Count > 0)
                        {
                            set_rfm.ImageRaws = imgs;
                            await ClientWarehouseService.CreateRFM(set_rfm);
                        }
                    } 
                }
                else
                {
                    // Edit mode checks only the peeled weight; the other fields are sent as loaded
                    // or edited.
                    if (set_rfm.WeightPeeled <= 0)
                    {
                        loadingProgress = false;
                        isLoading = false;
                        ModifiedSnackBar.ShowMessage("Please input a valid weight.", Severity.Error);
                        return;
                    }

                    TransferImageToMultiContentForm();
                    // The rotten form is always rebuilt, possibly with no parts, but it is sent
                    // only when rotten_files has entries.
                    TransferRottenImageToMultiContentForm();

                    if (files is [])
                    {
                        loadingProgress = false;
                        isLoading = false;
                        ModifiedSnackBar.ShowMessage("Peeled image is required.", Severity.Error);
                        return;
                    }
                    if (files.Count > 0)
                    {
                        var peeledUrls = await ClientBlobStorageService.UploadPeeledRFM(content);

                        // Rotten photos are uploaded before the peeled URL check, so they are sent
                        // even when the peeled upload returns no URLs and no update follows.
                        if (rotten_files.Count > 0)
                        {
                            var rottenUrls = await ClientBlobStorageService.UploadRottenRFM(rottenContent);
                            // Without rotten photos, ImageRottens keeps whatever set_rfm already
                            // held; OnParametersSetAsync does not set it.
                            set_rfm.ImageRottens = rottenUrls;
                        }

                        if (peeledUrls.Count > 0)
                        {
                            set_rfm.ImagePeeleds = peeledUrls;
                            if (Id != null)
                            {
                                await ClientWarehouseService.UpdateRFM(set_rfm, Id.Value);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Also when an upload or save throws: the form is rendered again before the
                // error goes on to the renderer.
                loadingProgress = false;
                isLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Adds one part per file in files, each with the file's own content type and name. Every
        /// part carries the same quoted field name files, so all photos travel as one multi-valued
        /// form field.
        /// </summary>
        private void TransferImageToMultiContentForm()
        {
            // A fresh form each time, so a submit refused after an earlier transfer sends no file twice.
            content = new MultipartFormDataContent();
            foreach (var file in files)
            {
                // OpenReadStream throws if the file is larger than maxFileSize; the upload box
                // already leaves such a file out when it is selected.
                var fileContent = new StreamContent(file.OpenReadStream(maxFileSize));
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
                content.Add(
                    content: fileContent,
                    name: "\"files\"",
                    fileName: file.Name);
            }
        }

        /// <summary>
        /// Mirrors TransferImageToMultiContentForm, but reads rotten_files into a fresh
        /// rottenContent.
        /// </summary>
        private void TransferRottenImageToMultiContentForm()
        {
            rottenContent = new MultipartFormDataContent();
            foreach (var file in rotten_files)
            {
                var fileContent = new StreamContent(file.OpenReadStream(maxFileSize));
                fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
                rottenContent.Add(
                    content: fileContent,
                    name: "\"files\"",
                    fileName: file.Name);
            }
        }


        /// <summary>
        /// Accepts only the content types image/jpeg, image/png and image/jpg, then only sizes up
        /// to maxFileSize inclusive. The type check runs first, so a large file of the wrong type
        /// gets only the type message.
        /// </summary>
        private bool isImageValid(IBrowserFile file)
        {
            if (file.ContentType != "image/jpeg" && file.ContentType != "image/png" && file.ContentType != "image/jpg")
            {
                ModifiedSnackBar.ShowMessage("Please upload a valid image.", Severity.Error);
                return false;
            }

            if (file.Size > maxFileSize)
            {
                ModifiedSnackBar.ShowMessage("The uploaded image is too large.", Severity.Error);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Each selection is appended to the list, so picking files again adds to the earlier
        /// picks. The same list holds raw photos in create mode and peeled photos in edit mode.
        /// The upload box passes on only JPEG and PNG images of at most 5 MB.
        /// </summary>
        private void HandleFilesSelected(IReadOnlyList<IBrowserFile> selectedFiles)
        {
            // Duplicates are not detected: picking the same photo twice adds it twice and uploads
            // it twice.
            foreach (var file in selectedFiles)
            {
                files.Add(file);
                Console.WriteLine(file);
            }
        }

        /// <summary>
        /// Collects rotten photos for edit mode; like files, this list only grows and keeps
        /// duplicates.
        /// </summary>
        private void HandleRottenFilesSelected(IReadOnlyList<IBrowserFile> selectedFiles)
        {
            foreach (var file in selectedFiles)
            {
                rotten_files.Add(file);
            }
        }

        /// <summary>
        /// Goes to the RFM list by client-side navigation, without a full page load.
        /// </summary>
        public void BackNavigation()
        {
            NavigationManager.NavigateTo($"/all-rfms", forceLoad: false);
        }
    }
}
