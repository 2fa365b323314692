/*
 * Partial code for a component that takes registration details as a parameter, defaulting to a new
 * empty DTO.
 */
using PelriRa.Shared.DTOs.AuthDTO;
using Microsoft.AspNetCore.Components;

namespace PelriRa.Client.Components.Auth;

public partial class CUserDetails

{
    [Parameter]
    public RegisterDTO registerDTO { get; set; } = new RegisterDTO();
}
