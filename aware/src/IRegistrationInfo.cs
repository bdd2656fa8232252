/// <summary>
/// Registration details: user, company, status flags and a settable serial number.
/// </summary>
public interface IRegistrationInfo
{
  #region Public properties.
  string  User            { get; }
  string  Company         { get; }

  string SerialNumber { get; set; }
  bool    IsRegistered    { get; }
  bool    IsCrippled      { get; }
  #endregion
}
