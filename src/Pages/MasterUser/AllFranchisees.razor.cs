/*
 * Power-user page that lists franchisee users in a paged table, with search, a branch list per
 * owner and a dialog for adding branches. Every data load follows the same pattern: raise
 * tableLoading, call the master-user service, store the returned Count and list, lower the flag,
 * then call StateHasChanged. Paging and search share state. Paginated holds the skip, take and
 * role filter, and TextValue decides whether a table event re-runs the search or fetches a page.
 */
using PelriRa.Client.Components.ButtonContainer;
using PelriRa.Client.Components.Dialog;
using PelriRa.Client.Components.Progress;
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterUserService;
using PelriRa.Client.Utilities;
using PelriRa.Shared.DTOs.FranchiseeDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Models.Franchise;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;

namespace PelriRa.Client.Pages.MasterUser
{
    [Authorize(Roles = "POWERUSER")]
    [Route("/all-franchisees")]
    public partial class AllFranchisees
    {
        [Inject]
        private ModifiedSnackBar ModifiedSnackBar { get; set; }

        [Inject]
        private IJSRuntime JavaScript { get; set; }

        [Inject]
        private IDialogService DialogService { get; set; }

        [Inject]
        private IClientMasterUserService ClientMasterUserService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Options for the view-owner dialog; AddBranch builds its own options with the same
        /// settings.
        /// </summary>
        private DialogOptions dialogOptionsViewOwner = new()
        {
            MaxWidth = MaxWidth.Small,
            FullWidth = true,
            CloseButton = true,
        };
        /// <summary>
        /// Kept only so that clearing a search returns to the page size the user last chose.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;

        public string TextValue { get; set; } = string.Empty;
        /// <summary>
        /// One request object is reused for every page fetch, so Skip, Take and the role set at
        /// start-up carry over between calls.
        /// </summary>
        private GetPaginatedDTO Paginated = new();
        private List<UserDetails> Users = new();
        private UserDetails singleUser = new();
        /// <summary>
        /// Cleared once, after the first load; later fetches use only tableLoading.
        /// </summary>
        private bool loadingProgress = true;
        private bool tableLoading = true;
        private bool visibleViewOwner;
        /// <summary>
        /// One shared instance goes to every AddBranch dialog, so values from an earlier dialog are
        /// still in it when the next one opens.
        /// </summary>
        private AddMoreBranchDTO branchDTO = new();
        private List<Branch> branches = new();

        private List<BreadcrumbItem> _items =
    [
    new BreadcrumbItem("Users", href: "#", disabled: true),
    new BreadcrumbItem("Manage", href: "#", disabled: true),
    new BreadcrumbItem("Franchisee", href:"/all-franchisees", disabled:false),
    ];

        /// <summary>
        /// Sets visibility directly, while GetBranches toggles it.
        /// </summary>
        private void OpenDialogViewOwner()
        {
            visibleViewOwner = true;
        }


        /// <summary>
        /// Taken from the response Count on every load and search, so after a search it reflects
        /// the search result.
        /// </summary>
        private int TotalItems { get; set; }

        /// <summary>
        /// Fixes the role filter to FRANCHISEE before the first fetch; the paging handlers keep
        /// this value because they change only Skip and Take.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;
            Paginated.UserRoles = UserRoles.FRANCHISEE;
            var response = await ClientMasterUserService.GetAllUsersPaginated(Paginated);
            TotalItems = response.Count;
            Users = response.ResponseData!;
            loadingProgress = false;
            tableLoading = false;
            // The table is drawn first, so the TablePaginate script finds it.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        /// <summary>
        /// async void, so the component does not re-render on its own after the await and
        /// StateHasChanged shows the dialog; any exception here escapes the renderer's handling.
        /// Each click toggles rather than sets visibility.
        /// </summary>
        public async void GetBranches(int? id)
        {
            branches = await ClientMasterUserService.GetBranches(id);
            visibleViewOwner = !visibleViewOwner;
            StateHasChanged();
        }


        /// <summary>
        /// Passes the user's id and the shared branchDTO into AddMoreBranchDialog, then waits until
        /// that dialog closes.
        /// </summary>
        private async Task AddBranch(Guid userId)
        {
            var parameters = new DialogParameters();
            var options = new DialogOptions()
            {
                MaxWidth = MaxWidth.Small,
                FullWidth = true,
                CloseButton = true,
            };

            parameters.Add("ButtonText", "Save");
            parameters.Add("Color", Color.Info);
            parameters.Add("userId", userId);
            parameters.Add("branchDTO", branchDTO);

            await DialogService.Show<AddMoreBranchDialog>("", parameters, options).Result;
        }



        /// <summary>
        /// Unlike HandlePaginatedBtn, this also records the new page size in RowsPerPage.
        /// </summary>
        private async void HandleRowsPerPageChangedInRazor(TableStates state)
        {
            tableLoading = true;
            RowsPerPage = state.PageSize;
            // Skip is Page times PageSize, so Page 2 with PageSize 10 gives Skip 20 and Take 10.
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            // The search call receives only the term and the role, so Skip and Take do not affect
            // a search.
            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterUserService.GetAllUsersPaginated(Paginated) : await ClientMasterUserService.SearchUser(TextValue, UserRoles.FRANCHISEE);
            TotalItems = response.Count;
            Users = response.ResponseData!;
            tableLoading = false;
            StateHasChanged();
        }

        private async void HandleSearchTextValue(string textValue)
        {
            // Kept so that paging and page-size changes search again while a term is in force.
            TextValue = textValue?.Trim();
            // Tests the raw argument. Null or all-whitespace input takes the else branch, which
            // returns to the first page.
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                textValue = textValue.Trim();
                tableLoading = true;
                var response = await ClientMasterUserService.SearchUser(textValue, UserRoles.FRANCHISEE);
                TotalItems = response.Count;
                Users = response.ResponseData!;
                tableLoading = false;
                StateHasChanged();
            }
            else
            {
                tableLoading = true;
                // Reset to the start with the stored page size, so clearing a search always shows
                // the first page.
                Paginated.Skip = 0;
                Paginated.Take = RowsPerPage;
                var response = await ClientMasterUserService.GetAllUsersPaginated(Paginated);
                TotalItems = response.Count;
                Users = response.ResponseData!;
                tableLoading = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Same fetch as the page-size handler, but RowsPerPage is left unchanged.
        /// </summary>
        private async void HandlePaginatedBtn(TableStates state)
        {
            tableLoading = true;
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;
            var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterUserService.GetAllUsersPaginated(Paginated) : await ClientMasterUserService.SearchUser(TextValue, UserRoles.FRANCHISEE);
            TotalItems = response.Count;
            Users = response.ResponseData!;
            tableLoading = false;
            StateHasChanged();
        }
    }
}
