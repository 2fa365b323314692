/*
 * A Blazor page at /all-users, open only to the POWERUSER role, that lists user accounts in a
 * paged table and lets the user enable or disable each account. The markup is built by hand in
 * BuildRenderTree: a progress bar is shown until OnInitializedAsync has loaded the first page,
 * then a heading, breadcrumbs, an Add User button and the table. The Paginated DTO's Skip and
 * Take, together with TextValue, are shared state read by every load. The table's callbacks
 * rewrite Skip and Take and then call either the paged listing or the search. The enable and
 * disable buttons ask for confirmation in a dialog, call the service, and reload the listing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Components.TableContainer;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterUserService;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;

namespace PelriRa.Client.Pages.MasterUser
{
    [Authorize(Roles = "POWERUSER")]
    [Route("/all-users")]
    public class AllMasterUsers : ComponentBase
    {
        [Inject]
        private IJSRuntime JavaScript { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }

        [Inject]
        private IClientMasterUserService ClientMasterUserService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Written only by the table handlers. Until the first table event it carries whatever
        /// GetPaginatedDTO's constructor sets, and that is what the first load and the
        /// enable/disable reloads send.
        /// </summary>
        GetPaginatedDTO Paginated = new GetPaginatedDTO();

        /// <summary>
        /// Replaced as a whole by every load and handed to the table as Items, so the table shows
        /// exactly the last response's ResponseData.
        /// </summary>
        List<UserDetails> Users = new List<UserDetails>();

        UserDetails singleUser = new UserDetails();

        /// <summary>
        /// Taken from the Count of the latest response and passed to the table, which uses it for
        /// its pager.
        /// </summary>
        private int TotalItems { get; set; }

        /// <summary>
        /// Remembered so that clearing the search can restart at page 0 with the page size the user
        /// last chose.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;

        /// <summary>
        /// An empty or whitespace value means listing mode; any other value makes the paging
        /// handlers call SearchUser instead.
        /// </summary>
        public string TextValue { get; set; } = string.Empty;

        /// <summary>
        /// Replaces the whole page with a progress bar. tableLoading only feeds the table's own
        /// loading flag, so later reloads keep the page visible.
        /// </summary>
        private bool loadingProgress = true;
        private bool tableLoading =  true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returns early, so while the first load is pending nothing but the progress bar is
            // rendered and the table callbacks cannot fire.
            if (loadingProgress)
            {
                builder.OpenComponent<ProgressBar>(0);
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "Class", "pa-xxl-10 pa-5");

            builder.OpenComponent<MudText>(3);
            builder.AddComponentParameter(4, "Typo", Typo.h4);
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(title => title.AddContent(6, "USERS")));
            builder.CloseComponent();

            builder.OpenComponent<MudBreadcrumbs>(7);
            builder.AddComponentParameter(8, "Items", _items);
            builder.AddComponentParameter(9, "Class", "ml-n2");
            builder.CloseComponent();

            builder.OpenComponent<AddButton>(10);
            builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create(this, CreateUser));
            builder.AddComponentParameter(12, "button_name", "Add User");
            builder.CloseComponent();

            // The three callbacks map table events to handlers: page-size changes, search text and
            // page-button clicks. All three reload Users and TotalItems.
            builder.OpenComponent<TableWithPagination<UserDetails>>(13);
            builder.AddComponentParameter(14, "RowsPerPageChanged", EventCallback.Factory.Create<TableStates>(this, HandleRowsPerPageChangedInRazor));
            builder.AddComponentParameter(15, "SearchBar", EventCallback.Factory.Create<string>(this, HandleSearchTextValue));
            builder.AddComponentParameter(16, "Paginated", EventCallback.Factory.Create<TableStates>(this, HandlePaginatedBtn));
            builder.AddComponentParameter(17, "TotalItems", TotalItems);
            builder.AddComponentParameter(18, "tableLoading", tableLoading);
            // The table receives a fixed value of 5 here as the colspan of its "No results found"
            // row, separate from RowsPerPage, which starts at 10 and is updated from pagination events.
            builder.AddComponentParameter(19, "THCount", 5);
            builder.AddComponentParameter(20, "Title", "USER");
            builder.AddComponentParameter(21, "Items", Users);
            builder.AddComponentParameter(22, "ID", "table");
            // Header and row templates are separate methods; both produce seven columns, so the
            // header cells line up with the row cells.
            builder.AddComponentParameter(23, "TableHeader", (RenderFragment)RenderHeader);
            builder.AddComponentParameter(24, "RowTemplate", (RenderFragment<UserDetails>)RenderRow);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// The first header cell is blank because it sits over the avatar column, and the last is
        /// blank because it sits over the enable/disable button column.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder header)
        {
            header.AddMarkupContent(0, "<th class=\"text-center\"></th>");
            header.AddMarkupContent(1, "<th class=\"text-center\">Name</th>");
            header.AddMarkupContent(2, "<th class=\"text-center\">Address</th>");
            header.AddMarkupContent(3, "<th class=\"text-center\">Contact</th>");
            header.AddMarkupContent(4, "<th class=\"text-center\">Email</th>");
            header.AddMarkupContent(5, "<th class=\"text-center\">Role</th>");
            header.AddMarkupContent(6, "<th></th>");
        }

        /// <summary>
        /// Returns a fragment per user with seven cells. It reads users.User for Email, Role and
        /// IsActive, so each UserDetails passed in needs a non-null User.
        /// </summary>
        private RenderFragment RenderRow(UserDetails users) => row =>
        {
            row.OpenElement(0, "td");
            row.AddAttribute(1, "class", "text-end text-sm-center");
            row.OpenComponent<MudAvatar>(2);
            row.AddComponentParameter(3, "ChildContent", (RenderFragment)(avatar =>
            {
                // Only a null Avatar selects the bundled default image; any other value, including
                // an empty string, is used as the image source as it is.
                if (users.Avatar is not null)
                {
                    avatar.OpenComponent<MudImage>(4);
                    avatar.AddComponentParameter(5, "Src", users.Avatar);
                    avatar.CloseComponent();
                }
                else
                {
                    avatar.OpenComponent<MudImage>(6);
                    avatar.AddComponentParameter(7, "Src", "images/navbar_imgs/user.png");
                    avatar.CloseComponent();
                }
            }));
            row.CloseComponent();
            row.CloseElement();

            row.OpenElement(8, "td");
            row.AddAttribute(9, "data-title", "Name");
            row.AddAttribute(10, "class", "py-sm-5 py-3 text-end text-sm-center");
            // The name is written as first name, a space, then last name; a null part adds no
            // text, leaving only the space.
            row.AddContent(11, users.UserFirstName);
            row.AddContent(12, " ");
            row.AddContent(13, users.UserLastName);
            row.CloseElement();

            row.OpenElement(14, "td");
            row.AddAttribute(15, "data-title", "Address");
            row.AddAttribute(16, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(17, users.UserAddress);
            row.CloseElement();

            row.OpenElement(18, "td");
            row.AddAttribute(19, "data-title", "Contact");
            row.AddAttribute(20, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(21, users.UserPhone);
            row.CloseElement();

            row.OpenElement(22, "td");
            row.AddAttribute(23, "data-title", "Email");
            row.AddAttribute(24, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(25, users.User.Email);
            row.CloseElement();

            row.OpenElement(26, "td");
            row.AddAttribute(27, "data-title", "Role");
            row.AddAttribute(28, "class", "py-sm-5 py-3 text-end text-sm-center");
            row.AddContent(29, users.User.Role);
            row.CloseElement();

            row.OpenElement(30, "td");
            row.AddAttribute(31, "class", "text-end text-sm-start");
            // An inactive account gets a blue ENABLE button wired to EnableAcc, and an active one
            // a red DISABLE button wired to DisableAcc. The two branches use different sequence
            // numbers, so the renderer treats them as distinct components when IsActive flips.
            if (!users.User.IsActive)
            {
                row.OpenComponent<MudTooltip>(32);
                row.AddComponentParameter(33, "Text", "Enable Account");
                row.AddComponentParameter(34, "Arrow", true);
                row.AddComponentParameter(35, "ChildContent", (RenderFragment)(tooltip =>
                    RenderAccountButton(tooltip, Color.Primary, "background: #5AC0FF !important; width: 80px!important;", "custom-button  mt-2 mr-2", () => EnableAcc(users.UserId), "ENABLE")));
                row.CloseComponent();
            }
            else
            {
                row.OpenComponent<MudTooltip>(36);
                row.AddComponentParameter(37, "Text", "Disable Account");
                row.AddComponentParameter(38, "Arrow", true);
                row.AddComponentParameter(39, "ChildContent", (RenderFragment)(tooltip =>
                    RenderAccountButton(tooltip, Color.Error, "background: #FF5F5F !important; width: 80px!important;", "custom-button mt-2", () => DisableAcc(users.UserId), "DISABLE")));
                row.CloseComponent();
            }
            row.CloseElement();
        };

        /// <summary>
        /// Shared by both account buttons. Its sequence numbers start at 0 because they belong to
        /// the tooltip's own child builder, not to the row's builder.
        /// </summary>
        private void RenderAccountButton(RenderTreeBuilder builder, Color color, string style, string cssClass, Func<Task> onClick, string text)
        {
            builder.OpenComponent<MudButton>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Filled);
            builder.AddComponentParameter(2, "Size", Size.Small);
            builder.AddComponentParameter(3, "Color", color);
            builder.AddComponentParameter(4, "Style", style);
            builder.AddComponentParameter(5, "Class", cssClass);
            builder.AddComponentParameter(6, "DropShadow", false);
            // Because the callback is bound to this component, Blazor re-renders the page after
            // the returned task finishes. That is how EnableAcc and DisableAcc show their reloaded
            // rows without calling StateHasChanged.
            builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, text)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sets both loading flags, fetches one page with the current Paginated values, stores the
        /// count and rows, clears the flags, and then runs the TablePaginate script.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;

            var item = await ClientMasterUserService.GetAllUsersPaginated(Paginated);

            TotalItems = item.Count;

            Users = item.ResponseData;

            loadingProgress = false;
            tableLoading = false;
            // The table is drawn first, so the TablePaginate script finds it.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        /// <summary>
        /// The first crumb is disabled and points at "#", so only "Manage" acts as a link, back to
        /// this page.
        /// </summary>
        private List<BreadcrumbItem> _items =
                new List<BreadcrumbItem>()
                {
                new BreadcrumbItem("Users", "#", true),
                new BreadcrumbItem("Manage", "/all-users")
                };

        /// <summary>
        /// Passing false for forceLoad keeps the move to /register inside client-side routing,
        /// without a full page reload.
        /// </summary>
        public void CreateUser()
        {
            NavigationManager.NavigateTo("/register", false);
        }

        /// <summary>
        /// Closing the dialog, or any result that is not the bool true, does nothing. The service
        /// is called only after an explicit confirmation.
        /// </summary>
        private async Task EnableAcc(Guid userId)
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want enable this account?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Success);

            var result = await DialogService.Show<ApprovalDialog>("Enable Account", parameters).Result;
            if (result.Data is bool data && data)
            {
                var status = await ClientMasterUserService.EnableAccount(userId);

                // A status of 0 or less leaves the table as it was. Otherwise the paged listing is
                // fetched again with the current Skip and Take, not the search results, even while
                // TextValue is set.
                if(status > 0)
                {
                    var item = await ClientMasterUserService.GetAllUsersPaginated(Paginated);

                    TotalItems = item.Count;

                    Users = item.ResponseData;
                }
            }
        }

        /// <summary>
        /// Follows the same confirm, call and reload sequence as EnableAcc, calling DisableAccount
        /// instead.
        /// </summary>
        private async Task DisableAcc(Guid userId)
        {
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure you want disable this account?");
            parameters.Add("ButtonText", "Yes");
            parameters.Add("Color", Color.Success);

            var result = await DialogService.Show<ApprovalDialog>("Disable Account", parameters).Result;
            if (result.Data is bool data && data)
            {
                var status = await ClientMasterUserService.DisableAccount(userId);

                if (status > 0)
                {
                    var item = await ClientMasterUserService.GetAllUsersPaginated(Paginated);

                    TotalItems = item.Count;

                    Users = item.ResponseData;
                }
            }
        }

        /// <summary>
        /// Converts the table's page index to an offset: page 2 at 25 rows gives Skip 50 and Take
        /// 25. SearchUser receives only the text and null, so Skip and Take matter only in listing
        /// mode.
        /// </summary>
        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            tableLoading = true;

            RowsPerPage = state.PageSize;

            Paginated.Skip = state.Page * state.PageSize;

            Paginated.Take = state.PageSize;

            var item = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterUserService.GetAllUsersPaginated(Paginated) : await ClientMasterUserService.SearchUser(TextValue, null);

            TotalItems = item.Count;

            Users = item.ResponseData;

            // The method returns void, so its EventCallback re-renders as soon as the first await
            // yields, before the data has arrived. The explicit StateHasChanged then draws the
            // loaded rows.
            tableLoading = false; 
            
            StateHasChanged();
        }

        private async void HandleSearchTextValue(string textValue)
        {
            // Kept so that paging and page-size changes search again while a term is in force.
            TextValue = textValue?.Trim();
            // The unmodified argument is tested here, so whitespace-only input counts as empty and
            // falls through to the listing branch.
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                textValue = textValue.Trim();
                tableLoading = true;

                var item = await ClientMasterUserService.SearchUser(textValue, null);

                TotalItems = item.Count;

                Users = item.ResponseData;

                tableLoading = false;

                StateHasChanged();
            }
            else
            {
                tableLoading = true;

                // Clearing the search restarts at the first page: with RowsPerPage 10, Skip
                // becomes 0 and Take 10, whatever page was shown before.
                Paginated.Skip = 0;

                Paginated.Take = RowsPerPage;

                var item = await ClientMasterUserService.GetAllUsersPaginated(Paginated);

                TotalItems = item.Count;

                Users = item.ResponseData;

                tableLoading = false;

                StateHasChanged();
            }
        }

        /// <summary>
        /// Does the same offset calculation as the page-size handler, for example page 0 of 10 rows
        /// gives Skip 0 and Take 10. Unlike that handler, it leaves RowsPerPage unchanged.
        /// </summary>
        private async void HandlePaginatedBtn(TableStates state)
        {
            tableLoading = true;
            
            Paginated.Skip = state.Page * state.PageSize;

            Paginated.Take = state.PageSize;

            var item = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterUserService.GetAllUsersPaginated(Paginated) : await ClientMasterUserService.SearchUser(TextValue, null);

            TotalItems = item.Count;

            Users = item.ResponseData;

            tableLoading = false;

            // Needed for the same reason as in the other void handlers: the automatic re-render
            // has already happened at the first await.
            StateHasChanged();
        }
    }
}
