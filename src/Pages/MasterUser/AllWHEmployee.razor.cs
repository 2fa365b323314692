/*
 * Lists warehouse-employee users to power users in a paged table, loaded through the master-user
 * service. Start-up stamps the WAREHOUSE_EMPLOYEE role onto the shared Paginated request, fetches
 * the first page and runs the TablePaginate script. The page, page-size and search handlers then
 * reuse that request and change only its Skip and Take. A stored search term switches every load
 * to SearchUser until the term is cleared.
 */
using PelriRa.Client.Response;
using PelriRa.Client.Services.ClientMasterUserService;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models.Auth;
using PelriRa.Shared.Response;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelriRa.Client.Pages.MasterUser;

[Authorize(Roles = nameof(UserRoles.POWERUSER))]
[Route("/all-whemployee")]
public partial class AllWHEmployee : ComponentBase
{
    [Inject]
    private IJSRuntime JavaScript { get; set; } = default!;
    [Inject]
    private IClientMasterUserService ClientMasterUserService { get; set; } = default!;
    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;
    /// <summary>
    /// Only the page-size handler updates this; HandleSearchTextValue reads it to rebuild a
    /// first-page request when the search is cleared.
    /// </summary>
    private int RowsPerPage { get; set; } = 10;
    public string TextValue { get; set; } = string.Empty;
    private int TotalItems { get; set; } = 0;
    private GetPaginatedDTO Paginated = new();
    private List<UserDetails> Users = new List<UserDetails>();
    private UserDetails singleUser = new();
    private bool loadingProgress = true;
    /// <summary>
    /// This is set before each request and cleared after its response is stored, while
    /// loadingProgress is cleared once at start-up and never set again.
    /// </summary>
    private bool tableLoading = true;
    private List<BreadcrumbItem> _items = new()
    {
        new BreadcrumbItem("Users", "#", disabled: true),
        new BreadcrumbItem("Manage", "#", disabled: true),
        new BreadcrumbItem("WH Employee", "/all-whemployee", disabled: false)
    };

    /// <summary>
    /// Mirrors the admin page but fixes the role to WAREHOUSE_EMPLOYEE, which every later paged request
    /// reuses.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        loadingProgress = true;
        tableLoading = true;
        Paginated.UserRoles = UserRoles.WAREHOUSE_EMPLOYEE;

        var response = await ClientMasterUserService.GetAllUsersPaginated(Paginated);
        TotalItems = response.Count;
        Users = response.ResponseData;
        loadingProgress = false;
        tableLoading = false;
        // The table is drawn first, so the TablePaginate script finds it.
        StateHasChanged();
        await JavaScript.InvokeVoidAsync("TablePaginate");
    }

    /// <summary>
    /// An async void handler is never awaited by its caller, so the StateHasChanged at the end is
    /// what shows the new rows.
    /// </summary>
    private async void HandleRowsPerPageChangedInRazor(TableStates state)
    {
        tableLoading = true;
        this.RowsPerPage = state.PageSize;
        // For page 3 at 25 rows, Skip becomes 75 and Take 25.
        this.Paginated.Skip = state.Page * state.PageSize;
        this.Paginated.Take = state.PageSize;

        // SearchUser takes no Skip or Take, so while a term is stored, every page request returns
        // the same search.
        var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterUserService.GetAllUsersPaginated(Paginated) : await ClientMasterUserService.SearchUser(TextValue, UserRoles.WAREHOUSE_EMPLOYEE);
        TotalItems = response.Count;
        Users = response.ResponseData;
        tableLoading = false;
        StateHasChanged();
    }
    private async void HandleSearchTextValue(string textValue)
    {
        // Kept so that paging and page-size changes search again while a term is in force.
        TextValue = textValue?.Trim();
        // The raw argument is tested here, so a whitespace-only term counts as no search even
        // though TextValue then holds an empty string.
        if(!string.IsNullOrWhiteSpace(textValue))
        {
            textValue = textValue.Trim();
            Console.WriteLine(textValue);

            tableLoading = true;
            var response = await ClientMasterUserService.SearchUser(textValue, UserRoles.WAREHOUSE_EMPLOYEE);
            TotalItems = response.Count;
            Users = response.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }
        else
        {
            tableLoading = true;
            // Skip goes back to 0 so that the cleared search shows the first page at the
            // remembered page size.
            this.Paginated.Skip = 0;
            this.Paginated.Take = this.RowsPerPage;
            var response = await ClientMasterUserService.GetAllUsersPaginated(Paginated);
            TotalItems = response.Count;
            Users = response.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }
    }
    /// <summary>
    /// This uses the table's current page size but, unlike the page-size handler, does not store it
    /// in RowsPerPage.
    /// </summary>
    private async void HandlePaginatedBtn(TableStates state)
    {
        tableLoading = true;
        this.Paginated.Skip = state.Page * state.PageSize;
        this.Paginated.Take = state.PageSize;

        var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterUserService.GetAllUsersPaginated(Paginated) : await ClientMasterUserService.SearchUser(TextValue, UserRoles.WAREHOUSE_EMPLOYEE);
        // Users and TotalItems are both taken from this one response.
        TotalItems = response.Count;
        Users = response.ResponseData;
        tableLoading = false;
        StateHasChanged();
    }
}
