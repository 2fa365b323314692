/*
 * Lists warehouse-admin users to power users in a paged table, loaded through the master-user
 * service. OnInitializedAsync puts the role on the shared Paginated request, loads the first page
 * and then runs the TablePaginate script. The page, page-size and search handlers reuse that
 * request and change only its Skip and Take. While TextValue holds a term, loads go through
 * SearchUser instead.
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
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelriRa.Client.Pages.MasterUser;

[Authorize(Roles = nameof(UserRoles.POWERUSER))]
[Route("/all-whadmin")]
public partial class AllWHAdmin : ComponentBase
{
    [Inject]
    private IJSRuntime JavaScript { get; set; } = default!;
    [Inject]
    private IClientMasterUserService ClientMasterUserService { get; set; } = default!;
    [Inject]
    private NavigationManager NavigationManager { get; set; } = default!;
    private int RowsPerPage { get; set; } = 10;
    public string TextValue { get; set; } = string.Empty;
    private int TotalItems { get; set; } = 0;
    /// <summary>
    /// One request object serves every load: the role is set on it once at start-up, and the
    /// handlers overwrite only Skip and Take, so the role carries through every later page.
    /// </summary>
    private GetPaginatedDTO Paginated = new();
    private List<UserDetails> Users = new List<UserDetails>();
    private UserDetails singleUser = new();
    private bool loadingProgress = true;
    private bool tableLoading = true;

    private List<BreadcrumbItem> _items = new()
    {
        new BreadcrumbItem("Users", "#", disabled: true),
        new BreadcrumbItem("Manage", "#", disabled: true),
        new BreadcrumbItem("WH Admin", "/all-whadmin", disabled: false)
    };
    protected override async Task OnInitializedAsync()
    {
        loadingProgress = true;
        tableLoading = true;
        Paginated.UserRoles = UserRoles.WAREHOUSE_ADMIN;

        var response = await ClientMasterUserService.GetAllUsersPaginated(Paginated);
        TotalItems = response.Count;
        Users = response.ResponseData;
        // The progress bar hides the whole table, so it is cleared only once the data has
        // arrived.
        loadingProgress = false;
        tableLoading = false;
        // The table is drawn first, so the TablePaginate script finds it.
        StateHasChanged();
        await JavaScript.InvokeVoidAsync("TablePaginate");
    }

    /// <summary>
    /// Nothing can await an async void method, so the closing StateHasChanged is what redraws the
    /// table with the new rows.
    /// </summary>
    private async void HandleRowsPerPageChangedInRazor(TableStates state)
    {
        tableLoading = true;
        this.RowsPerPage = state.PageSize;
        // The offset is page times size: page 2 at 10 rows gives Skip 20 and Take 10.
        this.Paginated.Skip = state.Page * state.PageSize;
        this.Paginated.Take = state.PageSize;

        // SearchUser receives only the term and role, so the Skip and Take just set do not shape a
        // search result.
        var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterUserService.GetAllUsersPaginated(Paginated) : await ClientMasterUserService.SearchUser(TextValue, UserRoles.WAREHOUSE_ADMIN);
        TotalItems = response.Count;
        Users = response.ResponseData;
        tableLoading = false;
        StateHasChanged();
    }
    private async void HandleSearchTextValue(string textValue)
    {
        // Kept so that paging and page-size changes search again while a term is in force.
        TextValue = textValue?.Trim();
        // A null, empty or whitespace argument takes the else branch and leaves TextValue null or
        // empty, so later paging goes back to the plain list.
        if (!string.IsNullOrWhiteSpace(textValue))
        {
            textValue = textValue.Trim();
            tableLoading = true;
            var response = await ClientMasterUserService.SearchUser(textValue, UserRoles.WAREHOUSE_ADMIN);
            TotalItems = response.Count;
            Users = response.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }
        else
        {
            tableLoading = true;
            // Clearing the search restarts at the first page, using the page size last chosen in
            // the page-size handler.
            this.Paginated.Skip = 0;
            this.Paginated.Take = this.RowsPerPage;
            var response = await ClientMasterUserService.GetAllUsersPaginated(Paginated);
            TotalItems = response.Count;
            Users = response.ResponseData;
            tableLoading = false;
            StateHasChanged();
        }
    }
    private async void HandlePaginatedBtn(TableStates state)
    {
        tableLoading = true;
        this.Paginated.Skip = state.Page * state.PageSize;
        this.Paginated.Take = state.PageSize;

        var response = string.IsNullOrWhiteSpace(TextValue) ? await ClientMasterUserService.GetAllUsersPaginated(Paginated) : await ClientMasterUserService.SearchUser(TextValue, UserRoles.WAREHOUSE_ADMIN);
        TotalItems = response.Count;
        Users = response.ResponseData;
        tableLoading = false;
        StateHasChanged();
    }
}
