// Part of the stand-in for the missing backend: the expense categories. The expenses and petty-cash
// entries themselves are the shared lists of Store.cs.
using PelriRa.Shared.Models.MasterExpense;

namespace PelriRa.Server;

public partial class Store
{
    public List<ExpenseCategory> ExpenseCategories { get; set; } = new();
}
