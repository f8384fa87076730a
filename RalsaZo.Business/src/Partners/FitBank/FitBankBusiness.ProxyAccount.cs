/*
 * Creates and maintains a client's proxy account with the banking partner, and rewrites receipt
 * PDFs. ProxyCreateLimited opens the account from an invite form after looking up the CNPJ, then
 * saves a UserConfig. The private Set and Check steps each take that UserConfig and call the
 * partner API through FitBankApiProxy. Several of these steps skip work the config already records
 * as done (DocumentsSended, UserCreated, an SpbAccount, an active Pix key). Three of them save
 * through a FitBankBusiness built for the config's InstallID rather than through this instance.
 * ChangeImageinPDF stands apart: it downloads a receipt PDF, replaces its images and uploads the
 * result to S3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Models.Partners;
using RalsaZo.Models.Partners.FitBank;
using RalsaZo.Models.Partners.FitBank.Api;
using RalsaZo.Models.Financial;
using RalsaZo.Utils;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Business.Financial;
using RalsaZo.Business.General;
using static RalsaZo.Utils.Application;
using static RalsaZo.Utils.AmazonHelper;

namespace RalsaZo.Business.Partners.FitBank
{
    public partial class FitBankBusiness
    {
        /// <summary>
        /// Returns the S3 URL of a rewritten copy of the receipt, or null when the URL is empty or
        /// the download yields nothing. Any failure inside is rethrown as a plain Exception that
        /// carries only the inner message, so callers see one exception type.
        /// </summary>
        public string ChangeImageinPDF(string urlRecibo, string receiptType)
        {
            // An empty or null URL is treated as "no receipt" rather than as an error, and nothing
            // is downloaded or uploaded.
            if (String.IsNullOrEmpty(urlRecibo))
                return null;

            try
            {
                // The embedded image is decoded once per call, and the same bytes are used for
                // every replacement below.
                byte[] originalByteArrayImage = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAJYAAABBCAYAAAAzOl11AAAACXBIWXMAAAsTAAALEwEAmpwYAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAABTXSURBVHgB7V0JmBTFvf9Vz+7OHrAsNwYiciiCKKIRoxyCRqNG46358g41HolfEmLEI/F4rII+fZ7xeL68RCPxMybezzxRQWXlVkEUL64FBOQ+957Zna73//Wx29PbPTtLBHae/fu+Yqerq6uqq371v6pmUIgQQTB54RmlpWbtIK0wQCljILQ+TAOHQKOv1uiplI4rYPykE2cvyaY+hQjfCJS/emxxvGtRn4K40UfIMlin1CAo1V/DHKw0DhUq9GqrDiHLqlSeGnvjqIrNWZSN8P8BD08fHE/26te5MdbQKa+hcLBpmgNjhuovUzxIaz1UQffQUEUy4aVSPIa9hFJ4qvrNCVeUl5ebGcshQk7houcuih3dZ3OvggJRT2ZsoBDmGCHOCKXUAFFdvaB0T2hlYN+hSZn6nEljZk/PVCgiVgdD+azxeaWJRGljp06FhtnQwzBiQ00l6iqmBsLEQCkyQFRZiTZ0qdKqAAcE6tNkrG78zce/vyOsRB4idCgUF6SuMuPxm/KQ6KUNo0gLixTXv1fxyKWQCgcOenhBqvB++XBZWIlvArF0QN7tksrREaHyaoVF/bVHmYiaQ9/OI3wFNTZUfZyxqp4lgxCPdW6+TqaqsbW2srnOnsWDURAryVhHSidQndiGmuR2f0cvvXf+uBk3nDj7L0HPucSaIenQkLp3SjpT0paAe92dZ7uFPEvv4QRECEMfULUBC9wMldLr/KZ1WbwvLjniobS8lG7CQwu/l6lunH3o7eha1K/5eu2eRXjx8+vtdmDg5AEThbBHZqzDlHaSqTpsrlmGDze9iDW732u+J5L0kfvnjFk0aezcFf7nDCcdBsYsghOXytEh7Q6SNDLDswMRwQsu5HGwJeZsSV9KutxboAlN66w/HQSGykNhXikOKRuF84feg9MG3oDC/FL3djfEYo/QLmz1nKQ4MrufvDc+5N5oZHYAihHBi9MkzZT0b5LGSmplfOuC+B75sw0dFEf2/gFO7j/RtvtAhaxPLSlq+hd/ORIrH23bWmHqbDQyowgRvBiKADJ50WlHQQ1sE6LDYkiP8RjZ5zznSqw1M/bA3fPHpelUV2K1Ffcgsfwk6SLpuDaeizn1ZwLbLnbK5VL4g33t7KRs+35IWwUmnvl6QipaiwOAhqYqvLL8Fryy7LdWem3lVHy6dbrs7qT7P1SPIw+60HIAHJTlQz1WXt7CI0qqbCQWV9mxkuZ68mhfHYS2QUImPNechFOc+oZJOhh2NDgpqVrScknPSXoH6R4d3+Jc2IQmqiS9LqneuaYRfIWkI5x3Yj23Inuc5NThx2eSPvBcc2VyuU6Q1Bv24hFPDlud/vxZ0i5fHXRyuAiDJD/t0Ms816/KhK32T+b+QDJVj9W7FgqRUs15y3e8Y+X9cMgdaWXLCr9lORW7GjZY19LbUSWnjZ2oJ8/5nfBNk1BhEsv05f8A6cQ6FfYEuuBIBK1aEmu383mapPMldUI4OMFXwTZuL4Vt4MKp+zpJYzz94yR/LulHkv4LLaQjjpE0GdmB9s7/BvSLhvQpzmdK1QdhkyBMnX1fEmfgl5KekcQZ4sKhjx+2eE9BSxuEbP7qSnQQaG1i5c7ZWLfnQxzc5Zi0e306Hd5MLEHcgLrz/vfGLwIq5pI4HKQg432N7/osTzkO0um+++sQDK8K5UrORCoXJBEJxsn+VkgZ9p1SgxLqUaSTiqCUrEfboNT974B+0YgmQVY5df9d0tVow0aCLX2fhC093X62L16o9JfoYNhet6ZVXklB97Rrib0Vyz/D+dm1sYJe/AvftWxoNocPGLfyB0CWIRhez/BNtA/s5G0Z7jO+RinWPeAejeAUMoNkekrS4QH3HpH0qvOZKvVkZA8uwLsk9cDeQOWvQodDNqpZV9WbSXq9zV5hkCpc6bumkerKQtpG3qAo1dJqBKPQ85n2Cu0RxmkYeKUcZfh4mZMfhHMQvuIpsc4NuVeNtnENbJXuxxxJdzufKRH/OeR59p9qK6jvJPt52AtU16Uo/dtaFPsRyori+1GV2OrLMWb0iicszZVJYn2C1i833vk7Fun2FOMuaxAMrypk9J6TyXgOJR6NZQZfhzp1fhbw/EHO/bC6vQQnYbnaGcn+AJnBtmkP+e3CjbBVnksWfu7jK8OFxCAnSTdE0vEhfSex6GRMcFJQn97y3GeqLJ9Q0SCrfzk6CAZ2/S76dW4dI99Sm6aktKlTf/3pdxY38oKEos0QJLG4OSSGmDVoLtzPfu+GLYQF9byqkHbP0yHleDLxP2Ab+H5wu+kzhIPSjxLmj2jtkQWBZKKqK/Tly4RapHdHjOMT5MlVwFZ1SeeafSNJn0X6WFLFppzyxO6AutZ47nt6aCwRy3kY9iNiRj6O6nWWKD1bnhiqAP3LjsHAshO8oQUL62Wfck/DJm/WzsYU5rsXHDgObpA3x0FjQS+xKDlonA7xlWW5oEEj/PEvql5Ki+/ClkY90WIQDwqpozPCsV7ShZLeR/YY57TvxxSkE7irpH4B5eokXeB8Vk65vrBJ5CUW1SHffw/aC41PsZ9Rkt8N3xv46zbLNZkJLFj/pD971i3j5jQzjcQKi47T+H0XtmfkqkqSkCvYv+n8BsK9Ja/EIpGmSvontB049SKTJ0bp0h5SEVS7QZ7wiIB2uwSUO8tJbSEfe3laUytztXs0RqP1Yc0DFUlmfI2b0eurlvrykXbwLxOxKIE4aVQz3vPQtAO8rjmNZE7sUSH1uOqGSvplZBF93g8Im2zG2Oj9veNctz9UkA7afHsV6ZR9kkpou5sps8mSEnlGy1pk9JuqK2U2Bj4fU/nWfS/MkLLZgOfC6hp3Yv76P+GTrdPhfS35tEP6+La3fBixuEQosXhCkCLZ62qfjvTBpgdF2yRM3LN+rvx70JpUHHhKRaozGstUixfjwIHvxUDrKNgLi/2jXeiXmF8hPG7nBcewDnuBFPK25MGsY2yoSSes81BlhX3TynQq6OG3c5rROd4TBbH0MwB1jZnNTwZDG1I13gxrm2dX4ius270YX2yfKXW0tniU0u//Zuy8tPHgQAadQCBR3KMb/4N0YvnVhRvrqUIwSCzaGn4jmOSlmv09Wuj/Y+w/YrFNDkZ/Xz4dBcbOJsEOsNIp8dt4CyVdhL2URtmgoB41qbiihzqYWy3baitbEevbpUeHEuuQLqMQ9xFrZ33muGt1chv+uOTHaVs62UDBeM6fR1EfJLG4Sl1izUP4AHI1LnI+14SU4dvRuPVPDqk/21d3e4KQ/yj+JOlXaPHsvPgZbHuQUjgoWMktmH5oP4LGMT+oYN9tPatly41miKi7JDbVfNGqzIje5yLfaD19PBU6vPcZIklaNH4iVYuNAXX8w1DabGhMtQp8Z0MsusNrEQyqBLe3JFbQV4JoY3Hy/INK75IGsGs4MObzI+wfkNA3wN6meSvgPhcDPcQCp4zfOCmT9KKks2HbljwoydACPWhK3JslPYzWNnaQVOcYUFJfAk+w9+KLn6fYaCY19+sSTelx2D6dhuDsw8pFco0UadbPkmgDyo7HBUPvQe+SdMd9S+1ybKz+BF87tHrT6w26CLOxqApdechVU4HgnX/aR64NQeJQdfgPUXOSqNwZHO3ja5uxJw4oCTk04Nl9hQrY70X8HLbz0dNX5nJJz8OOTXEz/Du++zytQDMhiRapx7F07U+Ox+9gR+ZdtDrCC3vb5xnPfW6JWAwyjVilMu21urvhK6zYUWEdtPNiQNfjJdZ0rBj3SctjK4gViaRKD0vSwP9o08vYFycmpMrng/Lds1B+eG0s4m0Ew58ftLXBwSaxggKjXNHcJuKkuaSi5NvXZ0a89a+VdC9at8mxYRCUUuYmBKtM9p8S1z2Xlee75z8IOROZYX+9y+2ASqWp4bnrn/CeJmjpqHiINNTjeSWtSEUs3zlLJN4c7APs0WicHXQjTBX6icU4lV/NkSxzfXlhxOKzdwJtBv0oUk9GdtHzrxNUW0F6giGSK2GHH/4V7ffw/FKuApnJRWI225mpRCzt+Azd/ec+uw67ExuRDRgi+Hz7DLyx6h7sC4gNWHHj6PmBR3zCiMXV6SUWww5+y4/noPy6NWjgXYlIQ5ihCop9v3Qg8V6AfVSG+2kLsX9Bm/IBBEsthqIHS/ob7P7PQrAt6QW9TUroVwLuUa2+hGCpzDFuDtuYxcn1/gI1ya342ye/xLtfPi5e3NbAamTPDhuql2L6yimYUXlvu728bGHCnBZ270AFcHnGirEiGsEMsJJM2cSFOgp4cpRbQlRbdL24COnlUk/RTlqfRR1UezxFSxXKkAaD0f4TJbhv3knVMkuhZ9i6iMHeTVJRfhlSutGKVW2rXW3Fn75OiPRLKijpp94o+4ZrhTorqtdvvaP84s+DTIToK/YdHffOP+ljFb6r8XUioTTqhUAk8kZh0iox2CpNrdbEmswVjUZqQylUdVP15rqJZ65KtFVZ9BX7jg6lV4pL/7USi1swysRmGHqDRPaXKp4sESI1xdSmop1fbcuGOG0hIlYHh0iRDe18JCUkqZcHq0Ty7BZSMty+jMQxEVtlKHNdY1NqR379nrraBefXt/VzRHuLiFgdHFqr1SrEYBHS7dQKlfxBNFNJOQmdpER1xYWMRXWxzT899a02jussxb5CRKyODkNUlca7/OaOTTK92jDVSrMQayd9p2I7IkSIECFChAgRInxjEOxvzJpViAgRskE8rlBamsLw4WkR+DRiFcyde0RKG+WSyyMhGvv+lEGE3Af3UyXKoZ40kw33Y8IEHmBIDzekYEwWUl2ICBHaCaX15FhBQaVsd/+V1+mHdzT6IkKEvUO+Nlv4k04s1XF++/IbDYbaVQ6eD1Cq+XxObkXeebQ2FgOKi1sGnnk8vltfb3/2l8+TVywstO+bAdtirKtJ1lMiYdfJZ9y8ZLKlnaIisRVSdjkiHrfrrqtL75vblrcvJSVAY2NLG2593jZY3jBa3o3X/Os+l2PILWJxIquroefNBbbvsAfekDR0KNTQYUBDQ+vyMvH6w8VQR42wJ86dcH4WoumFC6D69wd69rInUJ7RixcB3bpD9etnTz5/ou6jJVCdS4GDDxahnw9s2SJ5H0Edd5xNHNZXVSVtfQg1bJhNPELIqOfOgTr0MKmzm00kgV6yxLpWffva5OHzQkq99GNg8WK73dIuUOPGAr1622TNISlmIFdAQsgq1xs2wLzvXosserls2n+6FObUKdAzZ9rSwiUO/3bqBP3eezCv/RX0Bx/Y0sC9T+lCwvznYzCnTLHz3Ml94gmLcFZ5Kz8GPW0a9LvvAj16WAQyp95hkc0iFSecEmjTJpgPPgDs2dNcP8lr3j4Z5sMPCWnzbVKS0NOesvrWLKGKpZ7pr0FPkXrXroWuFpK+txDmb26CXrdOXPaC1hK5AyN3iOVCVrI66CAYt90Go/x2GPc9AHXiaJgvPG8Tw13VlFYiwfSC+SLRhgnxZjg/ZulZ9Q75IBLKfOlFkRCldhmSwivd4OQ56su87Ragew8Y199g5zc5pinrtgiF9DbKukk/FkC/9neAUo91N7cBi2x69y6knv0L1Hnnw7jzLqn7RhgPChlLy6DfeL1FAuYIco9YhtPlXbuAnZK2yQZ/dQ3UoEHpZKB0+/wzUVmbYUyaBL1pI/SK5baE8Uo14qqroUVaYOknNrm8BHXBiRW1ZopEQVkZjN/ebD/f6PnKoUssL0Q6qR7dYVx6GfQrLwMrltlSim0YnkWwebNIuipgxEipU4jakLDqUrfeCnX6GbYtl0OqMOeOzSiZBHP7dpiPPy6rv7Nle9CGMa75uW1cez2qefOAI4ZDnfZ9qFnvAG+9BRx5pGeC5G8iadlfqltXmI88BOPIP7SWDiSB5JnPPgPs2AnjrrssckH60Uz0MJB8tI/GjYMyU0g99hhiU+/0PEcj3bAJmhQy8YsPeaJ6354JPXu2RXR13Cigr9h7ZhK5gpwjlk6JKqTEuOACW63EDOgJJ8P8w+9hHH20LbmomsTOMefPgyoRO+vufwe++AK6rh6Kks5jr1jaUVSmuugSoKIC5p+n2fe9388jD2troQYfCnXFSTAffQSxft8Ghgyx8tvsM6WWkEv95AqRjlfakquk2NnXcEgu72FJLrbLBSKSVYlTYlKFC4HV+PE28XJEauWeKkyZtkQREmGkqA1KG5EGlke3Y7s9ObRZxGMDicQyJM7wo+SvSLdFH6RLJFed0X6aKEa+kEsv+VDIlZ/eJslxwglQv/gFjNGjkbq9XMi7u8XA99bnB7PosRYVw7j2OpgvvgAsXw5l9UPbC0G8UMgisN6hIA41ViTcpOuhhhwuUqszcg25d4I0P89y9c2nn7YNb9o0dN05wZRWdOdlcrVMnho7RiZHDGzxsKz79RJ6ePVVIciJji2UtNWUSEHUiJ027AgYZ50Ns1x2tly16oLSgnYO7bmJ1wI3TBJvT5yHKVNtT49l+YwVL/ORS9q1CMc2hg+H8cNzLM9WGY7alrpV795QY8ZAi6rUDKWImlerK8Xonwfj1snptlwOIM3SNH5yxeVo/bM+HQOO666EIJoTJ4OOrdssFx9duiD2s2ssb9EiFqWXGO3qtNOt8hYhOLFdJW5Em4oEpLojEZKNUIcfDtW1qy1VGG+KF0IdNsSabDeORVsMAwZIXh/L6DZGiMRcswYgIRiCYPCVkx/Ls8jTrG6ZmlJWbEtxIUjf1KDBtrQaIvG3Xj2bY1tKpDDVJt5/H1i5UtRnHdSVV0Mdc2x6cLXj4k395BPWl43TehqbO18CNdbvc3ZMeCPvVtc9wc5kMj2IyLhQYzI9su2NlruRbXqJnDSSwgq4GvaziYbMkXcSRwiI2pqWiL4bknDrd8E2SFqXpGyDJGM5t113l4Bl2S7bKnB+7y0LO64jQN7g1+aYE63/WDG3VKEjtayB9sejmO/Nq/eQx32WE+aqFDe/zlfOqr8mvQzhRvXdPNbjjV+5z/pJFdZGdXX6s64qleBrc8jCUtOpnNw39BNrr36Idb/DVTFe+Ac/LEodtJ/YVpn9leci5fmthVwilW45v+f3CrP5v2ciRAiErIHmX3X0HZvRj8ru2QpEiNB+vCT7Eq8jQoQIESJEiBAhQoQIuYX/A0hcQNFIOk8TAAAAAElFTkSuQmCC");

                // Null is returned instead of throwing when nothing can be downloaded. Callers
                // must handle both a null result and an exception.
                byte[] fileInBytes = PDF.DownloadPdf(urlRecibo);

                // The existing images are removed before the new one is placed, so the replacement
                // does not sit on top of the old artwork.
                if (fileInBytes == null)
                    return null;

                // 3 - Remove imagem anterior(Barras)
                fileInBytes = PDF.RemoveImagePdf(fileInBytes, false, true);

                // 4 - Replace em imagem
                fileInBytes = PDF.ReplaceImageInPdf(fileInBytes, originalByteArrayImage, 100, 100, 38, 770, receiptType);

                // Only the exact, case-sensitive value "BOLETO" gets two extra copies of the
                // image, placed at (38, 395) and (160, 395) with the smaller 60, 60 arguments. Any
                // other receipt type gets only the single 100, 100 placement at (38, 770) made
                // above.
                if (receiptType == "BOLETO")
                {
                    // Each call takes the output of the previous call, so the placements build up
                    // on the same document in sequence.
                    fileInBytes = PDF.ReplaceImageInPdf(fileInBytes, originalByteArrayImage, 60, 60, 38, 395);
                    fileInBytes = PDF.ReplaceImageInPdf(fileInBytes, originalByteArrayImage, 60, 60, 160, 395);
                }

                // 5 - Insere arquivo de volta no S3. Pegar o link dele
                string s3ItemUrl = RalsaZo.Utils.AmazonHelper.UploadByteArray(S3Places.LogMonitorS3BucketPlace, installAttributes.ClientId, "fitbank-Comprovante-" + DateTime.Now.Ticks + ".pdf", fileInBytes);

                return s3ItemUrl;
            }
            catch (Exception e)
            {
                // The original exception object is not attached, so only its message text survives
                // to the caller.
                throw new Exception("Error ReplaceImageInPdf PDF: " + e.Message);
            }
        }


        #region Proxy
        /// <summary>
        /// Opens a limited account for the company in the invite form, with its responsible person
        /// as the only member. Returns the new UserConfig, which has already been saved. Validation
        /// or API failures throw, and in that case nothing is saved.
        /// </summary>
        public UserConfig ProxyCreateLimited(InviteForm inviteForm)
        {
            // The company and person names are stripped of diacritics and special characters, and
            // the tax numbers and phones are reduced with OnlyNumbers. The same person data is
            // sent both at account level and in Persons.
            AccountLimitedRequest accountLimitedRequest = new AccountLimitedRequest()
            {
                Mail = inviteForm.Responsible.Mail,
                Phone = OnlyNumbers(inviteForm.Responsible.Phone),
                PersonName = RemoveSpecialCharacters(RemoveDiacritics(inviteForm.Name)),
                TaxNumber = OnlyNumbers(inviteForm.TaxNumber).Trim(),
                ValidationType = 1,
                WasSigned = true,
                SignatureDate = installAttributes.GetNow(),
                Persons = new List<PersonLimitedAccount>() { }
            };
            // The responsible person is the only entry added to Persons, with PersonRoleType 2.
            PersonLimitedAccount personLimitedAccount = new PersonLimitedAccount()
            {
                Name = RemoveSpecialCharacters(RemoveDiacritics(inviteForm.Responsible.Name)),
                TaxNumber = OnlyNumbers(inviteForm.Responsible.TaxNumber).Trim(),
                Mail = inviteForm.Responsible.Mail,
                Phone = OnlyNumbers(inviteForm.Responsible.Phone),
                BirthDate = inviteForm.Responsible.BirthDate,
                PersonRoleType = 2
            };
            accountLimitedRequest.Persons.Add(personLimitedAccount);

            // Buscando existência do CNPJ na base de dados
            CnpjData cnpjData = new CnpjServiceBusiness(logger).GetCnpjData(accountLimitedRequest.TaxNumber, false, 1, false);
            if (cnpjData == null)
                throw new Exception("Cnpj inválido ou não encontrado.");

            // When the registry has no start date, the current install time is used instead.
            // Either way the date is sent in dd/MM/yyyy form.
            accountLimitedRequest.ConstitutionDate = (cnpjData.SinceDate ?? installAttributes.GetNow()).ToString("dd/MM/yyyy");
            // The company type is derived from the name that the CNPJ lookup returned, not from
            // the name on the invite form.
            accountLimitedRequest.CompanyType = GetCompanyType(cnpjData.Name);

            UserConfig userConfig = new UserConfig();
            // The proxy receives an empty UserConfig at this point. Its fields are filled in only
            // after the account has been created.
            AccountLimitedResponse accountCreateResponse = new FitBankApiProxy(installAttributes, logger, userConfig).AccountCreate(accountLimitedRequest);
            // Both a null response and an unsuccessful one throw, with the API's error text
            // included through GetApiErrorMessage.
            if (accountCreateResponse == null || !accountCreateResponse.Success)
                throw new Exception(GetApiErrorMessage("Erro ao criar conta", accountCreateResponse, ""));

            // A successful response without a RequestIdentifier is still rejected, because that
            // identifier becomes the config's AccountKey below.
            if (string.IsNullOrEmpty(accountCreateResponse.RequestIdentifier))
                throw new Exception(GetApiErrorMessage("Erro ao criar conta", accountCreateResponse, "AccountKey não retornada"));

            // The invite's legal nature is overwritten only when the registry supplies a non-empty
            // one. Otherwise the value from the form is kept.
            if (!string.IsNullOrEmpty(cnpjData.LegalNature))
                inviteForm.LegalNature = cnpjData.LegalNature;

            userConfig.InstallID = installAttributes.ClientId;
            userConfig.TaxNumber = OnlyNumbers(inviteForm.TaxNumber).Trim();
            // The same RequestIdentifier is stored both as AccountKey and as RequestIdentifier.
            // GetProxyAccountInfo later matches accounts by this AccountKey.
            userConfig.AccountKey = accountCreateResponse.RequestIdentifier;
            userConfig.InviteForm = inviteForm;
            userConfig.RequestIdentifier = accountCreateResponse.RequestIdentifier;
            userConfig.Source = SourceTypeEnum.RalsaZo_ServiceAPP;
            // The config is persisted only after every check above has passed, so a failed
            // creation leaves no saved config.
            SaveConfig(userConfig, "CreateLimited");

            return userConfig;
        }

        /// <summary>
        /// Sends the KYC document for the account once. The DocumentsSended flag makes repeat calls
        /// do nothing.
        /// </summary>
        private void ProxySendDocuments(UserConfig userConfig)
        {
            // This guard is what makes the method safe to call on every pass of the account flow.
            if (userConfig.DocumentsSended)
                return;

            // The Document starts empty. If the config has no KYCPath, the request is sent without
            // file content.
            DocumentResendRequest documentResendRequest = new DocumentResendRequest()
            {
                TaxNumber = OnlyNumbers(userConfig.TaxNumber),
                RequestIdentifier = userConfig.RequestIdentifier,
                Document = new Document()
            };
            if (!string.IsNullOrEmpty(userConfig.KYCPath))
            {
                // The KYC report is read from S3 by its full item URL and base64-encoded, because
                // the request carries the file inline as a string.
                string documentFile = Convert.ToBase64String(DownloadByteArrayUsingS3ItemFullUrl(S3Places.Pdvs3Dados, installAttributes.ClientId, userConfig.KYCPath));
                var _Document = new Document()
                {
                    DocumentFile = documentFile,
                    DocumentFormat = 0,
                    DocumentName = "RalsaZo KYC Report",
                    DocumentType = 12,
                };
                documentResendRequest.Document = _Document;
            }

            // If this call fails, it throws before the flag is set, so the next call will try to
            // send the documents again.
            DocumentResendResponse resendDocumentResponse = new FitBankApiProxy(installAttributes, logger, userConfig).SendDocuments(documentResendRequest);
            if (resendDocumentResponse == null || !resendDocumentResponse.Success)
                throw new Exception(GetApiErrorMessage("Erro ao atualizar documentos da conta", resendDocumentResponse, ""));

            userConfig.DocumentsSended = true;
            // The save goes through an instance built for the config's own InstallID, so it is
            // stored under that install rather than under this instance's client.
            FitBankBusiness fitBankBusiness = new FitBankBusiness(InstallAttributes.CreateFake(userConfig.InstallID), logger);
            fitBankBusiness.SaveConfig(userConfig, "WebhookUpdateAccount");
        }

        /// <summary>
        /// Ensures the config holds account details that include an SpbAccount, approving the
        /// account first if the partner does not report one yet. The config is returned as-is once
        /// an SpbAccount is present.
        /// </summary>
        private UserConfig SetProxyAccountInfo(UserConfig userConfig)
        {
            FitBankBusiness fitBankBusiness = new FitBankBusiness(InstallAttributes.CreateFake(userConfig.InstallID), logger);

            // HasAccount is evaluated before the early return below, so it is called on every
            // invocation, even when nothing else changes.
            bool hasAccount = fitBankBusiness.HasAccount(userConfig);
            if (userConfig.AccountInfo != null && userConfig.AccountInfo.SpbAccount != null)
                return userConfig;

            // Approval happens only when HasAccount is false, and it comes before the fetch so
            // that the fetch can return the approved account.
            if (!hasAccount)
                fitBankBusiness.ApproveAccount(userConfig);

            // The fetched value may be null if the AccountKey matches no account. It is saved in
            // either case.
            userConfig.AccountInfo = fitBankBusiness.GetProxyAccountInfo(userConfig);
            fitBankBusiness.SaveConfig(userConfig, "WebhookUpdateAccount");

            return userConfig;
        }

        /// <summary>
        /// Looks up the accounts registered under the config's tax number and returns the one whose
        /// AccountKey equals the config's AccountKey. Returns null on a null response, missing data
        /// or no match.
        /// </summary>
        public AccountInfo GetProxyAccountInfo(UserConfig userConfig)
        {
            AccountGetRequest accountGetRequest = new AccountGetRequest()
            {
                TaxNumber = userConfig.TaxNumber
            };
            AccountGetResponse accountGetResponse = new FitBankApiProxy(installAttributes, logger, userConfig).AccountGet(accountGetRequest);

            if (accountGetResponse == null || accountGetResponse.AccountData == null)
                return null;

            var accounts = accountGetResponse.AccountData.Accounts;
            if (accounts == null)
                return null;

            // When several accounts share the tax number, the key decides which one is returned.
            // If several have the same key, FirstOrDefault returns the first.
            return accounts.FirstOrDefault(x => x.AccountKey == userConfig.AccountKey);
        }

        /// <summary>
        /// Creates a partner login for the responsible person once and records the result in
        /// UserCreated.
        /// </summary>
        private UserConfig SetProxyAccounUser(UserConfig userConfig)
        {
            if (userConfig.UserCreated)
                return userConfig;

            // The login is linked to the company's tax number through AccountsTaxNumber. An empty
            // birth date is replaced with a fixed placeholder date so that the field is never sent
            // blank.
            UserCreateRequest userCreateRequest = new UserCreateRequest()
            {
                TaxNumber = OnlyNumbers(userConfig.InviteForm.Responsible.TaxNumber),
                Mail = userConfig.InviteForm.Responsible.Mail,
                Name = userConfig.InviteForm.Responsible.Name,
                Cellphone = userConfig.InviteForm.Responsible.Phone,
                BirthDate = string.IsNullOrEmpty(userConfig.InviteForm.Responsible.BirthDate) ? "01/01/2001" : userConfig.InviteForm.Responsible.BirthDate,
                UserParameterType = 0,
                ProfileType = 0,
                AccountsTaxNumber = new List<string>() { OnlyNumbers(userConfig.InviteForm.TaxNumber) }
            };

            UserCreateResponse userCreateResponse = new FitBankApiProxy(installAttributes, logger, userConfig).UserCreate(userCreateRequest);
            // Success is judged only by a non-empty Login. A null response or a missing login
            // leaves UserCreated false, so the next call tries again.
            userConfig.UserCreated = !String.IsNullOrEmpty(userCreateResponse?.Login);

            //Salvando 
            FitBankBusiness fitBankBusiness = new FitBankBusiness(InstallAttributes.CreateFake(userConfig.InstallID), logger);
            // The config is saved whether creation succeeded or not, which persists the current
            // UserCreated value either way.
            fitBankBusiness.SaveConfig(userConfig, "WebhookUpdateAccount");

            return userConfig;
        }

        /// <summary>
        /// Refreshes AccountInfo from the partner when the remote UpdateDate differs from the
        /// stored one. It does not save; the caller must persist the returned config.
        /// </summary>
        private UserConfig CheckProxyAccountInfo(UserConfig userConfig)
        {
            AccountInfo accountInfo = GetProxyAccountInfo(userConfig);
            // A failed or empty lookup keeps the existing AccountInfo rather than clearing it.
            if (accountInfo != null)
            {
                if (accountInfo?.UpdateDate != userConfig.AccountInfo?.UpdateDate)
                    userConfig.AccountInfo = accountInfo;
            }

            return userConfig;
        }

        /// <summary>
        /// Stores in the config the financial account returned by SaveProxyFinancialAccount. This
        /// is null when no partner bank exists or the save fails.
        /// </summary>
        private UserConfig CheckProxyFinancialAccount(UserConfig userConfig)
        {
            FinancialAccount financialAccount = SaveProxyFinancialAccount(userConfig);
            userConfig.FinancialAccount = financialAccount;

            return userConfig;
        }

        /// <summary>
        /// Creates or updates the single internal financial account that represents this partner's
        /// bank. The first existing account for the partner is reused, so repeated calls update
        /// that one instead of adding more.
        /// </summary>
        private FinancialAccount SaveProxyFinancialAccount(UserConfig userConfig = null)
        {
            FinancialAccountBusiness financialAccountBusiness = new FinancialAccountBusiness(installAttributes, logger);
            var accounts = financialAccountBusiness.List(null, PartnersEnum.FitBank, false);

            FinancialAccount selectedProxyFinancialAccount = accounts?.FirstOrDefault();

            BankBusiness bankBusiness = new BankBusiness(installAttributes, logger);
            var banks = bankBusiness.List(false);

            // Without a bank record tied to the partner, null is returned and no account is
            // created.
            Bank fitBankBank = banks.FirstOrDefault(b => b.Partner == PartnersEnum.FitBank);
            if (fitBankBank == null)
                return null;

            try
            {
                // A new FinancialAccount is built only when no partner account existed. Otherwise
                // every field below overwrites the existing record.
                selectedProxyFinancialAccount = selectedProxyFinancialAccount ?? new FinancialAccount();

                selectedProxyFinancialAccount.Partner = PartnersEnum.FitBank;
                selectedProxyFinancialAccount.Bank = fitBankBank;
                selectedProxyFinancialAccount.BankID = fitBankBank.BankID;
                selectedProxyFinancialAccount.BankName = fitBankBank.Name;
                // Any part of AccountInfo or SpbAccount that is missing becomes an empty string,
                // so the account can be saved before the bank details are known.
                selectedProxyFinancialAccount.AgencyNumber = userConfig.AccountInfo?.SpbAccount?.BankBranch ?? "";
                selectedProxyFinancialAccount.AgencyDigit = "";
                selectedProxyFinancialAccount.AccountNumber = userConfig.AccountInfo?.SpbAccount?.BankAccount ?? "";
                selectedProxyFinancialAccount.AccountDigit = userConfig.AccountInfo?.SpbAccount?.BankAccountDigit ?? "";
                // The account's display name comes from the bank's Slug.
                selectedProxyFinancialAccount.Name = fitBankBank.Slug;
                selectedProxyFinancialAccount.Active = true;
                selectedProxyFinancialAccount.IsPreDefined = false;
                selectedProxyFinancialAccount.IsInternal = false;
                selectedProxyFinancialAccount.IsDefault = false;

                return financialAccountBusiness.Save(selectedProxyFinancialAccount);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Makes sure the config has an active Pix key, first by loading an existing one and then
        /// by creating one. The returned config reports Active only when a Key is set.
        /// </summary>
        private UserConfig CheckProxyPixConfig(UserConfig userConfig)
        {
            userConfig.PixConfig = userConfig.PixConfig ?? new PixConfig();
            // This lookup replaces the whole PixConfig object, so only what GetProxyConfigPixKey
            // returns is kept.
            if (!userConfig.PixConfig.Active)
                userConfig.PixConfig = GetProxyConfigPixKey(userConfig);

            // Example: when the lookup finds no active key and creation returns null, Active stays
            // false, and the next call repeats both steps.
            if (!userConfig.PixConfig.Active)
            {
                userConfig.PixConfig.Key = ProxyPixKeyCreateInternal(userConfig);
                userConfig.PixConfig.Active = (userConfig.PixConfig.Key != null);
            }

            // The final guard turns off Active whenever Key is null, including a config that was
            // already marked active on entry.
            if (userConfig.PixConfig.Active)
            {
                if (userConfig.PixConfig?.Key == null)
                    userConfig.PixConfig.Active = false;
            }


            return userConfig;
        }
        #endregion


    }
}
