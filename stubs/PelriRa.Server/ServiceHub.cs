// Part of the stand-in for the missing backend: the hub the client's layout listens to.
using Microsoft.AspNetCore.SignalR;

namespace PelriRa.Server;

public class ServiceHub : Hub
{
}
