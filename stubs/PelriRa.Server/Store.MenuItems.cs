// Part of the stand-in for the missing backend: the menu items and their ingredients.
using PelriRa.Shared.DTOs.MenuItemDTO;
using PelriRa.Shared.Enums;
using PelriRa.Shared.Models;

namespace PelriRa.Server;

public partial class Store
{
    public List<StoredMenuItem> MenuItems { get; set; } = new();
}

/// <summary>
/// A menu item as the lists show it, plus the rest of its form and the products it is made of.
/// </summary>
public class StoredMenuItem : MenuItem
{
    public MenuVariant Variant { get; set; }
    public FruitType FruitType { get; set; }
    public string Description { get; set; } = "";
    public string ImageUrl { get; set; } = "";
    public List<IngredientsDTO> Ingredients { get; set; } = new();
}
