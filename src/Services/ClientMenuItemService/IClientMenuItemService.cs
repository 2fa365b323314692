/*
 * Declares menu item operations: a loader beside menuItems, single fetch as MenuItemsDTO, create,
 * two updates that each take an id and a MenuItemsDTO, paginated listing, text search, and
 * enable/disable.
 */
using PelriRa.Shared.DTOs;
using PelriRa.Shared.Models;
using PelriRa.Shared.Response;
using System.Threading.Tasks;

namespace PelriRa.Client.Services.ClientMenuItemService;

public interface IClientMenuItemService
{
    List<MenuItem> menuItems { get; set; }

    Task GetAllMenuItems();

    Task<MenuItemsDTO> GetSingleMenuItem(int id);

    Task<int> CreateMenuItem(MenuItemsDTO payload);

    Task<int> UpdateMenuItem(int Id, MenuItemsDTO payload);

    Task<int> UpdateMenuItems(int id, MenuItemsDTO request);

    Task<PaginatedTableResponse<MenuItem>> GetAllMenuPaginated(GetPaginatedDTO request);

    Task<PaginatedTableResponse<MenuItem>> SearchMenu(string SearchText);

    Task<int> EnableItem(int id);

    Task<int> DisableItem(int id);
}
