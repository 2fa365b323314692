/*
 * Declares the client-side authentication contract. Login, token refresh and logout return
 * strings. Registration, password changes, verification and profile updates return integers. A
 * settable Token property sits alongside these calls.
 */
using PelriRa.Client.Response;
using PelriRa.Shared.DTOs.AuthDTO;

namespace PelriRa.Client.Services.ClientAuthService;

public interface IClientAuthService
{
    Token Token { get; set; }

    Task<string> LoginAsync(LoginDTO request);
    Task<string> RefreshToken();
    Task<int> Register(RegisterDTO request);
    Task<string> Logout();
    Task<int> ChangePassword(ChangePassDTO payload);
    Task<int> ForgotPass(ForgotPasswordDTO payload);
    Task<int> VerifyCode(VerifyCodeDTO payload);
    Task<int> SendVerification(EmailVerificationDTO payload, string userEmail);
    Task<int> UpdateUser(EditProfileDTO request);
    Task<EditProfileDTO> GetSingleUser();
    Task<string> GetSingleUserAvatar();
}
