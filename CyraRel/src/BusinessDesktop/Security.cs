/*
 * Checks a desktop login against the local database and, on success, returns the user plus
 * settings of the first stored company. LogIn first rejects the request when the database file is
 * missing or the login or password is blank. It then opens one transaction, encrypts the login
 * with RC4Helper using the company's OmegaID, finds the user, hashes the password with that user's
 * email and finds the user again by both values. Every failure comes back as a BadRequest
 * response, except an empty company table, which throws.
 */
using RalsaZo.Library.Security;
using RalsaZo.Models.Configuration;
using RalsaZo.Utils;
using CyraRel.DataAccess;
using CyraRel.Models;
using System.Linq;
using System.Net;

namespace CyraRel.BusinessDesktop
{
    public class Security
    {
        private DatabaseConfig databaseConfig;
        private AppGlobalConfiguration appGlobalConfiguration = UtilsDesktop.GetAppGlobalConfiguration();

        public Security(DatabaseConfig databaseConfig)
        {
            this.databaseConfig = databaseConfig;
        }

        public LogInResponse LogIn(LogInRequest request)
        {
            var response = new LogInResponse
            {
                success = true,
                message = "OK"
            };

            var dbFile = new DatabaseFile(this.databaseConfig);
            // A missing database file is reported as needing a full sync, and this check runs
            // before the login or password is looked at.
            if (!dbFile.CheckIfDatabaseFileExists())
                return new LogInResponse
                {
                    success = false,
                    SyncRequired = true,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    message = appGlobalConfiguration.ERROR_SYNC_FULL_REQUIRED
                };
            else if (string.IsNullOrWhiteSpace(request.Login))
                return new LogInResponse
                {
                    success = false,
                    InvalidInput = true,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    message = "Login não fornecido"
                };
            else if (string.IsNullOrWhiteSpace(request.Password))
                return new LogInResponse
                {
                    success = false,
                    InvalidInput = true,
                    HttpStatusCode = HttpStatusCode.BadRequest,
                    message = "Senha não fornecida"
                };
            else
            {
                using (var transaction = new DatabaseTransaction(this.databaseConfig))
                {
                    // Only the first company from ListCompanies is used: its OmegaID feeds the
                    // login encryption and its columns fill InstallSummaryInfo.
                    var firstCompany = new Company(transaction).ListCompanies().FirstOrDefault();
                    // An empty company table throws instead of returning a response, and the
                    // transaction is left without a commit.
                    if (firstCompany == null)
                        throw new System.InvalidOperationException("Não há registro de empresa no Banco de dados local do CyraRel");
                    int companyID = firstCompany.OmegaID;
                    var encryptedLogin = RC4Helper.Encrypt(companyID, request.Login);

                    //Primeiro pesquisa pelo login
                    var user = new User(transaction).GetUserByLoginEncrypted(encryptedLogin);
                    // An unknown login gets its own message, separate from the wrong-password case
                    // below.
                    if (user == null)
                        return new LogInResponse
                        {
                            success = false,
                            HttpStatusCode = HttpStatusCode.BadRequest,
                            InvalidUserOrPassword = true,
                            message = appGlobalConfiguration.ERROR_LOGIN_INVALID_USER
                        };

                    //Gera o hash da senha com o e-mail da pessoa trazido pelo login
                    var hashedPassword = CryptographyHelper.GetHashedPassword(user.Email, request.Password);
                    // This second lookup needs both the encrypted login and the hash, so a match
                    // here is what proves the password.
                    user = new User(transaction).GetUserByLoginAndPasswordEncrypted(encryptedLogin, hashedPassword);
                    if (user == null)
                        return new LogInResponse
                        {
                            success = false,
                            HttpStatusCode = HttpStatusCode.BadRequest,
                            InvalidUserOrPassword = true,
                            message = appGlobalConfiguration.ERROR_LOGIN_INVALID_PASSWORD
                        };

                    // Clears the password on the returned user and sets Login to the text exactly
                    // as the caller sent it.
                    user.Password = null;
                    user.Login = request.Login;
                    response.User = user;

                    // Integer flags become booleans by comparing with 1, so a stored 0 or 2 both
                    // read as false. ConsumptionLimit goes through ToString and decimal.Parse,
                    // which uses the current culture's number format.
                    response.InstallSummaryInfo = new InstallSummaryInfo
                    {
                        InstallID = companyID,
                        Domain = firstCompany.Domain,
                        DesktopEnabled = firstCompany.DesktopEnabled == 1,
                        DesktopVersion = firstCompany.DesktopVersion,
                        DesktopPort = firstCompany.DesktopPort,
                        A1Enabled = firstCompany.A1Enabled == 1,
                        DesktopLocalServerIp = firstCompany.DesktopLocalServerIp,
                        DesktopLocalServerPort = firstCompany.DesktopLocalServerPort,
                        UseBarTab = firstCompany.UseBarTab == 1,
                        UseBarTabServer = firstCompany.UseBarTabServer == 1,
                        UseKitchenPrinter = firstCompany.UseKitchenPrinter == 1,
                        UseButtonGroupPrinter = firstCompany.UseButtonGroupPrinter == 1,
                        ConsumptionLimit = decimal.Parse(firstCompany.ConsumptionLimit.ToString())
                    };
                    
                    // Reached only on the success path, because every early return above skips the
                    // commit.
                    transaction.Commit();
                }
                return response;
            }
        }
    }
}
