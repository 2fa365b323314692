// Part of the stand-in for the missing backend: the warehouse's raw-fruit batches (RFM) and its
// stock deliveries.
using PelriRa.Shared.DTOs.WarehouseDTO;
using PelriRa.Shared.Models.Warehouse;

namespace PelriRa.Server;

public partial class Store
{
    /// <summary>
    /// Raw-fruit batches: raw photos and weight first, peeled and rotten photos and the peeled
    /// weight later on the same batch.
    /// </summary>
    public List<GetRFMDTO> Rfms { get; set; } = new();

    public List<StockDelivery> WarehouseDeliveries { get; set; } = new();
}

/// <summary>
/// A delivery into the warehouse's stock with its product lines.
/// </summary>
public class StockDelivery : WarehouseDelivery
{
    public List<WarehouseDeliveryItemDTO> Items { get; set; } = new();
}
