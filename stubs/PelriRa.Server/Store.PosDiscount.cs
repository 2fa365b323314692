// Part of the stand-in for the missing backend: the POS discount codes.
using PelriRa.Shared.Models.Sales;

namespace PelriRa.Server;

public partial class Store
{
    public List<SODiscount> Discounts { get; set; } = new();
}
