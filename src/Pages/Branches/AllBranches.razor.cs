/*
 * Backs a branch listing page for power users. It loads branches a page at a time from the branch
 * service, switches to a text search while search text is present, and opens a dialog with a
 * branch owner's details. The initial load, the paging handlers and the search handler all write
 * the same Paginated, Branches, TotalItems and tableLoading state, then call StateHasChanged so
 * the table redraws. The TablePaginate script runs once, after the first load.
 */
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientBranchService;
using PelriRa.Shared.DTOs;
using PelriRa.Shared.DTOs.FranchiseeDTO;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelriRa.Client.Pages.Branches
{
    [Authorize(Roles = "POWERUSER")]
    [Route("/all-branches")]
    public partial class AllBranches
    {
        [Inject]
        private IJSRuntime JavaScript { get; set; }

        [Inject]
        private IClientBranchService ClientBranchService { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Last chosen page size; the search handler reuses it to restart the unfiltered listing at
        /// the first page.
        /// </summary>
        private int RowsPerPage { get; set; } = 10;
        public string TextValue { get; set; } = string.Empty;
        /// <summary>
        /// Shared Skip/Take window: its defaults drive the first load, and the handlers overwrite
        /// it before each unfiltered fetch.
        /// </summary>
        private GetPaginatedDTO Paginated = new GetPaginatedDTO();
        private List<BranchDTO> Branches = new List<BranchDTO>();
        private BranchDTO singleBranchDTO = new BranchDTO();

        /// <summary>
        /// Both flags start true so the first render shows the loading state before any data
        /// arrives.
        /// </summary>
        private bool loadingProgress = true;
        private bool tableLoading = true;

        private UserDetails user = new UserDetails();

   

        private DialogOptions dialogOptionsViewOwner = new DialogOptions { MaxWidth = MaxWidth.Small, FullWidth = true, CloseButton = true };


        List<BreadcrumbItem> _items = new List<BreadcrumbItem>
        {
            new BreadcrumbItem("Branches", href: "#", true),
            new BreadcrumbItem("Manage", href: "/all-branches")
        };


        private bool visibleViewOwner;


        private void OpenDialogViewOwner()
        {
            visibleViewOwner = true;
        }

        private int TotalItems { get; set; }
        private string BranchName { get; set; } 
        /// <summary>
        /// The flags are set before the await so the loading state stays visible until the service
        /// responds.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            loadingProgress = true;
            tableLoading = true;
            var allbranches = await ClientBranchService.GetAllBranchesPaginated(Paginated);
            // TotalItems comes from the response's Count, not from the length of the returned
            // list.
            TotalItems = allbranches.Count;
            Branches = allbranches.ResponseData;
            
            loadingProgress = false;
            tableLoading = false;
            // The table markup is rendered first, so the script finds it.
            StateHasChanged();
            await JavaScript.InvokeVoidAsync("TablePaginate");
        }

        /// <summary>
        /// Fetches the owner for the named branch, stores the name for the dialog, then flips
        /// visibility rather than setting it, so a second call closes an open dialog.
        /// </summary>
        public async void GetBranchOwner(string branchName)
        {
            user = await ClientBranchService.GetBranchOwner(branchName);
            BranchName = branchName;
         

            visibleViewOwner = !visibleViewOwner;
            StateHasChanged();
        }
        /// <summary>
        /// Skip is page index times page size, so page 0 starts at 0 and page 2 with 10 rows gives
        /// Skip 20, Take 10; this handler also records the new size in RowsPerPage.
        /// </summary>
        private async void  HandleRowsPerPageChangedInRazor(TableStates state)
        {
           tableLoading= true;
            RowsPerPage = state.PageSize;
            Paginated.Skip = (state.Page) * state.PageSize;
            Paginated.Take = state.PageSize;

            // The search call takes only the text, so the window set above applies only to the
            // unfiltered listing.
            var allbranches = string.IsNullOrWhiteSpace(TextValue) ? await ClientBranchService.GetAllBranchesPaginated(Paginated)
                : await ClientBranchService.SearchBranch(TextValue);
            TotalItems = allbranches.Count;
            Branches = allbranches.ResponseData;

            tableLoading = false;
            // The framework cannot await an async void handler, so this explicit call is what
            // redraws the table after the data arrives.
            StateHasChanged();

        }


        private async void HandleSearchTextValue(string textValue)
        {
            // Kept so the paging handlers go on searching while the text is there.
            TextValue = textValue;
            // Whitespace-only text counts as empty and restores the unfiltered listing.
            if (!string.IsNullOrWhiteSpace(textValue))
            {
                tableLoading = true;

              

                var result = await ClientBranchService.SearchBranch(textValue);
                TotalItems = result.Count;
                Branches = result.ResponseData;
                tableLoading = false;
                StateHasChanged();
            }
            else
            {
                 tableLoading = true;
                //set new value to paginated
                Paginated.Skip = 0;
                // Restarts at the first page with the remembered row count, for example Skip 0,
                // Take 10 by default.
                Paginated.Take = RowsPerPage;

                var allbranches = await ClientBranchService.GetAllBranchesPaginated(Paginated);
                TotalItems = allbranches.Count;
                Branches = allbranches.ResponseData;
                tableLoading = false;
                StateHasChanged();
            }

        }
        /// <summary>
        /// Uses the same Skip arithmetic as the rows-per-page handler but does not update
        /// RowsPerPage, so a later cleared search uses the size recorded there.
        /// </summary>
        private async void HandlePaginatedBtn(TableStates state)
        {
            tableLoading = true;
            //set new value to paginated
            Paginated.Skip = state.Page * state.PageSize;
            Paginated.Take = state.PageSize;

            var allbranches = string.IsNullOrWhiteSpace(TextValue) ? await ClientBranchService.GetAllBranchesPaginated(Paginated)
                : await ClientBranchService.SearchBranch(TextValue);
            TotalItems = allbranches.Count;
            Branches = allbranches.ResponseData;
            tableLoading = false;
            StateHasChanged();

        }

    }
}
