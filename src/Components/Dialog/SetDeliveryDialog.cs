/*
 * Shows a dialog for setting a delivery's ETA, notes and images, and sends them through the
 * delivery service once the user confirms. OnInitializedAsync loads the master product list behind
 * a full-screen progress bar. OnParametersSetAsync then fetches the delivery by Id and copies its
 * ETA, notes and carousel image URLs into component state; without a positive Id it shows an error
 * and navigates away. BuildRenderTree shows an upload button while the delivery has no images and
 * a carousel once it has some, and its date picker and notes field write straight into
 * MasterDelivery. Files picked with the upload button collect in files, and HandleSubmit asks for
 * confirmation, packs them into multipart content, uploads them only when no images exist yet,
 * saves the delivery and closes the dialog on success.
 */
using PelriRa.Client.Components.ButtonContainer.Delivery;
using PelriRa.Client.Components.Progress;
using PelriRa.Shared.DTOs.PaymentCycleDTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Net.Http.Headers;

namespace PelriRa.Client.Components.Dialog;

[Authorize]
public class SetDeliveryDialog : ComponentBase
{
    [Inject] NavigationManager NavigationManager { get; set; }
    [Inject] private IDialogService DialogService { get; set; }
    [Inject] private ISnackbar Snackbar { get; set; }
    [Inject] private Services.ClientMasterProductService.IClientMasterProductService ClientMasterProductService { get; set; }
    [Inject] private Services.ClientBlobStorageService.IClientBlobStorageService ClientBlobStorageService { get; set; }
    [Inject] private Services.ClientMasterDeliveryService.IClientMasterDeliveryService ClientMasterDeliveryService { get; set; }


    [CascadingParameter] MudDialogInstance MudDialog { get; set; } = new();

    [Parameter]
    public string ButtonText { get; set; } = string.Empty;

    /// <summary>
    /// Bound to the date picker and notes field. OnParametersSetAsync replaces it with a new DTO
    /// holding the loaded ETA and notes, so a value passed in by the caller is kept only when no
    /// delivery is loaded.
    /// </summary>
    [Parameter]
    public MasterDeliveryDTO MasterDelivery { get; set; } = new MasterDeliveryDTO();

    /// <summary>
    /// Holds the delivery last fetched by OnParametersSetAsync; the form edits MasterDelivery, not
    /// this object.
    /// </summary>
    GetDeliveryDTO Delivery = new GetDeliveryDTO();
    /// <summary>
    /// Multipart body that TransferImageToMultiContentForm fills from files and HandleSubmit passes
    /// to the blob storage upload.
    /// </summary>
    MultipartFormDataContent content = new MultipartFormDataContent();
    /// <summary>
    /// True while a submit is in progress; it disables the submit button and swaps the button's
    /// label for a spinner.
    /// </summary>
    public bool isLoading = false;
    /// <summary>
    /// True while the master products load; BuildRenderTree then renders only the progress bar.
    /// </summary>
    public bool loadingProgress = false;
    /// <summary>
    /// Files from every selection made with the upload button, in selection order; nothing here
    /// removes entries, so a file picked twice is sent twice.
    /// </summary>
    List<IBrowserFile> files = new List<IBrowserFile>();
    /// <summary>
    /// Limit in bytes: 1024 * 1024 * 5 = 5,242,880, so a file of exactly 5,242,880 bytes passes and
    /// 5,242,881 fails. It is used both by isImageValid and as the OpenReadStream cap.
    /// </summary>
    long maxFileSize = 1024 * 1024 * 5;

    [Parameter]
    public MudBlazor.Color Color { get; set; }

    [Parameter]
    public int Id { get; set; }

    /// <summary>
    /// Closes the dialog as cancelled; HandleSubmit calls it after a successful save, so the caller
    /// sees a cancelled result even then.
    /// </summary>
    private void Cancel()
    {
        MudDialog.Cancel();
    }

    /// <summary>
    /// Image URLs of the loaded delivery's carousels. An empty list means the delivery has no
    /// images yet, which both shows the upload button and makes HandleSubmit upload the selected
    /// files.
    /// </summary>
    List<string> imgs = new List<string>();

    /// <summary>
    /// Builds the markup by hand with RenderTreeBuilder. Each sequence number is tied to one source
    /// position so Blazor's diffing can match frames between renders, and numbering restarts inside
    /// each RenderFragment lambda.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // During the initial product load nothing else is built, so the form's fields and
        // parameters are not read until the load finishes.
        if (loadingProgress)
        {
            builder.OpenComponent<ProgressBar>(0);
            builder.CloseComponent();
            return;
        }

        // The dialog has two slots: DialogContent holds the header and form, and DialogActions
        // holds the submit button.
        builder.OpenComponent<MudBlazor.MudDialog>(1);
        builder.AddAttribute(2, "DialogContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<MudPaper>(3);
            contentBuilder.AddAttribute(4, "Class", "px-sm-4 pt-2 px-1");
            contentBuilder.AddAttribute(5, "Elevation", 0);
            contentBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                // HEADER
                paperBuilder.OpenElement(7, "div");
                paperBuilder.AddAttribute(8, "class", "text-start mb-n2");
                paperBuilder.OpenComponent<MudText>(9);
                paperBuilder.AddAttribute(10, "Typo", Typo.h4);
                paperBuilder.AddAttribute(11, "Style", "font-size: 15px!important; font-weight: 600!important; letter-spacing: .2px!important; border-bottom: 1px solid #E4E7EF; padding-bottom: 20px; margin-bottom: 35px;");
                paperBuilder.AddAttribute(12, "Class", "");
                paperBuilder.AddAttribute(13, "ChildContent", (RenderFragment)(titleBuilder =>
                {
                    titleBuilder.OpenComponent<MudImage>(14);
                    titleBuilder.AddAttribute(15, "Style", "height:24px; width:25px; margin-bottom: 2px;");
                    titleBuilder.AddAttribute(16, "Class", "mr-1");
                    titleBuilder.AddAttribute(17, "Src", "images/form_tables_imgs/information.png");
                    titleBuilder.CloseComponent();
                    titleBuilder.AddContent(18, "DELIVERY DETAILS");
                }));
                paperBuilder.CloseComponent();
                paperBuilder.CloseElement();

                // FORM
                paperBuilder.OpenElement(19, "div");
                paperBuilder.AddAttribute(20, "class", "mt-7");
                // Once images exist, the button is not rendered and HandleSubmit skips the upload,
                // so existing images are only shown, not replaced.
                if (imgs.Count == 0)
                {
                    paperBuilder.OpenComponent<DeliveryListUploadButton>(21);
                    paperBuilder.AddAttribute(22, "title", "delivery");
                    paperBuilder.AddAttribute(23, "OnFilesSelected", EventCallback.Factory.Create<IReadOnlyList<IBrowserFile>>(this, HandleFilesSelected));
                    paperBuilder.CloseComponent();
                }
                else
                {
                    // With Invert, each MudHidden shows its content only at its breakpoint. Small
                    // screens and up get a 400px carousel with bullets, and extra-small screens
                    // get a 250px one without.
                    paperBuilder.OpenComponent<MudHidden>(24);
                    paperBuilder.AddAttribute(25, "Breakpoint", Breakpoint.SmAndUp);
                    paperBuilder.AddAttribute(26, "Invert", true);
                    paperBuilder.AddAttribute(27, "ChildContent", RenderCarousel(400, true));
                    paperBuilder.CloseComponent();

                    paperBuilder.OpenComponent<MudHidden>(28);
                    paperBuilder.AddAttribute(29, "Breakpoint", Breakpoint.Xs);
                    paperBuilder.AddAttribute(30, "Invert", true);
                    paperBuilder.AddAttribute(31, "ChildContent", RenderCarousel(250, false));
                    paperBuilder.CloseComponent();
                }

                paperBuilder.OpenComponent<MudDatePicker>(32);
                paperBuilder.AddAttribute(33, "Class", "mt-6 mb-5");
                paperBuilder.AddAttribute(34, "Label", "ETA");
                paperBuilder.AddAttribute(35, "Variant", Variant.Outlined);
                paperBuilder.AddAttribute(36, "Margin", Margin.Dense);
                paperBuilder.AddAttribute(37, "Required", true);
                paperBuilder.AddAttribute(38, "Date", MasterDelivery.ETA);
                // Two-way binding by hand: the picker gets the current ETA and writes changes back
                // into MasterDelivery, which HandleSubmit later sends.
                paperBuilder.AddAttribute(39, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, (DateTime? value) => { MasterDelivery.ETA = value; }));
                paperBuilder.CloseComponent();

                paperBuilder.OpenComponent<MudTextField<string>>(40);
                paperBuilder.AddAttribute(41, "Class", "mb-5");
                paperBuilder.AddAttribute(42, "Label", "Delivery Notes﹙optional﹚");
                paperBuilder.AddAttribute(43, "Lines", 8);
                paperBuilder.AddAttribute(44, "InputType", InputType.Text);
                paperBuilder.AddAttribute(45, "Variant", Variant.Outlined);
                paperBuilder.AddAttribute(46, "Margin", Margin.Dense);
                paperBuilder.AddAttribute(47, "Value", MasterDelivery.DeliveryNotes);
                paperBuilder.AddAttribute(48, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { MasterDelivery.DeliveryNotes = value; }));
                paperBuilder.CloseComponent();
                paperBuilder.CloseElement();
            }));
            contentBuilder.CloseComponent();
        }));
        builder.AddAttribute(49, "DialogActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenElement(50, "div");
            actionsBuilder.AddAttribute(51, "class", "pb-6 pr-sm-8 pr-6 mt-n2");
            actionsBuilder.OpenComponent<MudButton>(52);
            actionsBuilder.AddAttribute(53, "Color", Color);
            actionsBuilder.AddAttribute(54, "Class", "submit-btn");
            actionsBuilder.AddAttribute(55, "Variant", Variant.Filled);
            // Disabled while isLoading, so another click cannot start a second confirmation while
            // one is running.
            actionsBuilder.AddAttribute(56, "Disabled", isLoading);
            actionsBuilder.AddAttribute(57, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSubmit));
            actionsBuilder.AddAttribute(58, "DropShadow", false);
            actionsBuilder.AddAttribute(59, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                if (!isLoading)
                {
                    buttonBuilder.OpenComponent<MudText>(60);
                    buttonBuilder.AddAttribute(61, "style", "font-size: 14px; letter-spacing: .5px;");
                    buttonBuilder.AddAttribute(62, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(63, "SUBMIT");
                    }));
                    buttonBuilder.CloseComponent();
                }
                else
                {
                    buttonBuilder.OpenComponent<MudProgressCircular>(64);
                    buttonBuilder.AddAttribute(65, "Color", MudBlazor.Color.Primary);
                    buttonBuilder.AddAttribute(66, "Size", Size.Small);
                    buttonBuilder.AddAttribute(67, "Indeterminate", true);
                    buttonBuilder.CloseComponent();
                }
            }));
            actionsBuilder.CloseComponent();
            actionsBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Returns a fragment instead of building in place, so the same carousel markup can be used at
    /// two heights; height sets both the carousel's CSS height and each image's Height.
    /// </summary>
    private RenderFragment RenderCarousel(int height, bool showBullets) => carouselBuilder =>
    {
        carouselBuilder.OpenComponent<MudCarousel<object>>(0);
        carouselBuilder.AddAttribute(1, "Class", "mud-width-full");
        carouselBuilder.AddAttribute(2, "Style", $"height:{height}px; border-radius: 12px!important;");
        carouselBuilder.AddAttribute(3, "ShowArrows", true);
        carouselBuilder.AddAttribute(4, "ShowBullets", showBullets);
        carouselBuilder.AddAttribute(5, "EnableSwipeGesture", true);
        carouselBuilder.AddAttribute(6, "AutoCycle", false);
        carouselBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(itemsBuilder =>
        {
            // One carousel item per URL in imgs; the loop reuses sequence numbers 8 to 16 on each
            // pass, which Blazor allows for repeated content.
            foreach (var img in imgs)
            {
                itemsBuilder.OpenComponent<MudCarouselItem>(8);
                itemsBuilder.AddAttribute(9, "Color", MudBlazor.Color.Primary);
                itemsBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(itemBuilder =>
                {
                    itemBuilder.OpenElement(11, "div");
                    itemBuilder.AddAttribute(12, "class", "d-flex justify-content-center");
                    itemBuilder.AddAttribute(13, "style", "height:100%; background: #9FFFC2 !important");
                    itemBuilder.OpenComponent<MudImage>(14);
                    itemBuilder.AddAttribute(15, "Src", img);
                    itemBuilder.AddAttribute(16, "Height", (int?)height);
                    itemBuilder.CloseComponent();
                    itemBuilder.CloseElement();
                }));
                itemsBuilder.CloseComponent();
            }
        }));
        carouselBuilder.CloseComponent();
    };

    /// <summary>
    /// Blazor renders once at the first await here, so the ProgressBar shows while
    /// GetAllMasterProducts runs. The loaded list is later read from the service's masterProducts
    /// when an out-of-stock product is named.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // FOR LOADING
        loadingProgress = true;
        await ClientMasterProductService.GetAllMasterProducts();
        loadingProgress = false;
    }


    /// <summary>
    /// Runs after initialization and again whenever the parent passes new parameters, so each run
    /// refetches the delivery and overwrites any unsaved edits in MasterDelivery.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // A zero or negative Id is treated as missing: the user sees an error toast and is sent to
        // /all-delivery-approval instead of an empty form.
        if (Id > 0)
        {
            var loadedDelivery = await ClientMasterDeliveryService.GetDeliveryById(Id);
            if (loadedDelivery != null)
            {
                Delivery = loadedDelivery;
                // Only ETA and notes are copied into a new DTO; its other members, including
                // ImageURLs, start at the DTO's defaults.
                MasterDelivery = new MasterDeliveryDTO
                {
                    ETA = loadedDelivery.ETA,
                    DeliveryNotes = loadedDelivery.DeliveryNotes,
                };

                // imgs is filled afresh, so parameters set again do not add the URLs twice.
                imgs.Clear();
                foreach (var carousel in loadedDelivery.Carousels)
                {
                    imgs.Add(carousel.ImageURL);
                }

            }
        }
        else
        {
            // Same toast timing as the other messages here: 200 ms to appear, 2.5 s visible and
            // 400 ms to fade.
            Snackbar.Add("Something went wrong please try again.", MudBlazor.Severity.Error, config =>
            {
                config.ShowTransitionDuration = 200;
                config.HideTransitionDuration = 400;
                config.VisibleStateDuration = 2500;
            });

            NavigationManager.NavigateTo("/all-delivery-approval");
        }

    }



    /// <summary>
    /// Runs the confirm-then-save flow. A cancelled or declined confirmation clears isLoading and
    /// leaves the dialog open with its values unchanged.
    /// </summary>
    async Task HandleSubmit()
    {
        try
        {
            // ==========  START LOADING  ========== //
            isLoading = true;
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want to confirm this delivery?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", MudBlazor.Color.Success);



            // Opens ApprovalDialog on top of this one and waits for it to close; isLoading stays
            // true, keeping submit disabled, until the flow below clears it.
            var dialog = DialogService.Show<ApprovalDialog>("Confirmation", parameters);
            var result = await dialog.Result;

            // Only a result whose Data is the boolean true counts as a confirmation; a cancelled
            // dialog or any other data falls through.
            if (result!.Data is not null && result!.Data is bool confirmed && confirmed is true)
            {
                // With Id zero nothing is sent, and the method only clears isLoading.
                if (Id != 0)
                {
                    // This runs before the imgs check, so every selected file is opened as a
                    // stream even when no upload follows. Each call starts a fresh content, so a
                    // second submit after an out-of-stock return sends each file once.
                    TransferImageToMultiContentForm();


                    // Files go to blob storage only for a delivery with no images, and the
                    // returned URLs become MasterDelivery.ImageURLs. When images are present,
                    // ImageURLs is sent as OnParametersSetAsync left it.
                    if (imgs.Count == 0)
                    {
                        MasterDelivery.ImageURLs = await ClientBlobStorageService.UploadCarouselImgs(content);
                    }

                    // Sent after the upload completes, so the URLs it carries come from that
                    // upload.
                    var response = await ClientMasterDeliveryService.SetDelivery(Id, MasterDelivery);

                    // A failed result keeps the dialog open. A positive ProductId is read as an
                    // out-of-stock signal; without one the service has already shown its error.
                    if (!response.IsSuccess)
                    {
                        isLoading = false;
                        StateHasChanged();
                        // The product name comes from the list loaded in OnInitializedAsync; a
                        // product not in that list is named by its id.
                        if (response.ProductId > 0)
                        {
                            // Example: a ProductId of 7 that is not in the loaded list gives the
                            // message "Product 7 is out of stock."
                            Snackbar.Add($"{ClientMasterProductService.masterProducts.FirstOrDefault(p => p.Id == response.ProductId)?.Name ?? $"Product {response.ProductId}"} is out of stock.", Severity.Error, config =>
                            {
                                config.ShowTransitionDuration = 200;
                                config.HideTransitionDuration = 400;
                                config.VisibleStateDuration = 2500;
                            });
                        }
                        return;
                    }

                    // A successful save closes this dialog.
                    Cancel();

                }
                isLoading = false;
            }
            // ==========  END OF LOADING  ========== //
            isLoading = false;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Reads each selected file as a stream capped at maxFileSize and adds it as one part named
    /// files, passed with literal quotes, with the browser's content type and original name. With
    /// no selected files, the content has no parts.
    /// </summary>
    private void TransferImageToMultiContentForm()
    {
        content = new MultipartFormDataContent();
        foreach (var file in files)
        {
            // The upload button has passed only images within maxFileSize; OpenReadStream would
            // throw for a larger one.
            var fileContent = new StreamContent(file.OpenReadStream(maxFileSize));
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
            content.Add(content: fileContent, "\"files\"", fileName: file.Name);
        }

    }

    /// <summary>
    /// Accepts files whose content type is image/jpeg, image/png or image/jpg and whose size is no
    /// more than maxFileSize. Otherwise it shows an error toast for the first rule broken and
    /// returns false. Example: a 6,000,000-byte PNG passes the type check and fails the size check.
    /// </summary>
    private bool isImageValid(IBrowserFile file) // ! IS IMAGE VALID?
    {
        if (file.ContentType != "image/jpeg" && file.ContentType != "image/png" && file.ContentType != "image/jpg")
        {
            Snackbar.Add("Please upload a valid image.", MudBlazor.Severity.Error, config =>
            {
                config.ShowTransitionDuration = 200;
                config.HideTransitionDuration = 400;
                config.VisibleStateDuration = 2500;
            });

            return false;
        }
        else if (file.Size > maxFileSize)
        {
            Snackbar.Add("The uploaded image is too large.", MudBlazor.Severity.Error, config =>
            {
                config.ShowTransitionDuration = 200;
                config.HideTransitionDuration = 400;
                config.VisibleStateDuration = 2500;
            });

            return false;
        }
        return true;
    }



    /// <summary>
    /// DeliveryListUploadButton passes on only the files its own isImageValid accepts.
    /// </summary>
    private void HandleFilesSelected(IReadOnlyList<IBrowserFile> selectedFiles)
    {
        // Appends every passed file to files without checks or de-duplication; the files are read
        // only when HandleSubmit builds the upload.
        foreach (var file in selectedFiles)
        {
            files.Add(file);
        }

    }
}
