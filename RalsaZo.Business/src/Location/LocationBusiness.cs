/*
 * Resolves Brazilian postal codes and location data for an install. GetZipcodeAddressInfo checks
 * the local database first, then the ViaCEP and ApiCEP web services in that order. It stores
 * whatever a service returns, so later lookups hit the database. City, state and country lists
 * pass straight through to LocationDataAccess. LatLongGet geocodes a full address through the
 * Google Geocoding API with a key read from configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.DataAccess.Location;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Common;
using RalsaZo.Models.Location;
using RalsaZo.Models.Location.ZipCodePartner;
using RalsaZo.Utils;
using RestSharp;

namespace RalsaZo.Business.Location
{
    using Configuration = RalsaZo.Library.Configuration;

    public class LocationBusiness
    {
        private InstallAttributes installAttributes;
        private readonly ILogger logger;
        public LocationBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public ZipcodeAddressInfo GetZipcodeAddressInfo(string zipcode)
        {
            ZipcodeAddressInfo zipcodeInfo = new LocationDataAccess(this.installAttributes, logger).GetZipcodeAddressInfo(zipcode);

            // Only a null from the database starts the web lookup; a stored record is returned
            // without calling either service.
            if (zipcodeInfo == null)
            {
                //If the zipcode does not exists in our base, search via web service.
                try
                {
                    zipcodeInfo = viaCepSearch(zipcode);
                    if (zipcodeInfo == null) zipcodeInfo = apiCepSearch(zipcode);

                    if (zipcodeInfo != null) new LocationDataAccess(this.installAttributes, logger).ZipcodeAddressInsert(zipcodeInfo);
                }
                catch
                {
                    // Any exception from either service or from the insert is swallowed, and
                    // whatever was found so far is returned. That is null if ViaCEP threw, which
                    // also means ApiCEP is never tried. If only the insert failed, it is the
                    // unsaved result.
                    return zipcodeInfo;
                }
            }

            return zipcodeInfo;
        }
        /// <summary>
        /// Optional filters pass through unchanged; what a null filter means is decided in
        /// LocationDataAccess.
        /// </summary>
        public List<RalsaZo.Models.Location.City> CityList(int? countryID = null, int? stateID = null, string searchTerm = null)
        {
            return new LocationDataAccess(this.installAttributes, logger).CityList(countryID, stateID, searchTerm);
        }
        public RalsaZo.Models.Location.City CityGet(int? ID = null, int? ibgeCode = null)
        {
            return new LocationDataAccess(this.installAttributes, logger).CityGet(ID, ibgeCode);
        }
        public List<RalsaZo.Models.Location.Country> CountryList(int? countryID = null, string searchTerm = null)
        {
            return new LocationDataAccess(this.installAttributes, logger).CountryList(countryID, searchTerm);
        }
        public List<RalsaZo.Models.Location.State> StateList(int? countryID = null, string searchTerm = null)
        {
            return new LocationDataAccess(this.installAttributes, logger).StateList(countryID, searchTerm);
        }

        /// <summary>
        /// Search en partner ZipCode
        /// </summary>
        /// <param name="zipcode"></param>
        /// <returns></returns>
        public ZipcodeAddressInfo viaCepSearch(string zipcode)
        {
            // Returns null when the body is empty or the service sets its erro flag, and otherwise
            // a filled ZipcodeAddressInfo.
            ZipcodeAddressInfo response = new ZipcodeAddressInfo();

            //Search the address on viacep page
            var url = string.Format("https://viacep.com.br/ws/{0}/json/", Application.OnlyNumbers(zipcode).PadLeft(8, '0'));
            // After Application.OnlyNumbers, the value is left-padded with zeros to eight
            // characters, e.g. "1310100" becomes "01310100".
            var client = new RestClient(url);
            var request = new RestRequest();

            var apiResponse = client.Execute(request);
            ViaCepZipcodeAddressInfo content = new ViaCepZipcodeAddressInfo();

            //return on web
            if (apiResponse.Content == null || apiResponse.Content == string.Empty)
                return null;
            else
            {
                content = JsonHelper.Deserialize<ViaCepZipcodeAddressInfo>(apiResponse.Content);

                if (!content.erro)
                {
                    // StateIbgecode is the first two digits of the IBGE code, e.g. 1234567 gives
                    // 12; a missing IBGE code sets both codes to 0.
                    response = new ZipcodeAddressInfo() { Address = content.logradouro, Neighborhood = content.bairro, City = content.localidade, State = content.uf, Zipcode = content.cep, Ibgecode = content.ibge ?? 0, StateIbgecode = content.ibge == null ? 0 : int.Parse(content.ibge.Value.ToString().Substring(0, 2)) };
                    return response;
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Search in partner zipcode
        /// </summary>
        /// <param name="zipcode"></param>
        /// <returns></returns>
        public ZipcodeAddressInfo apiCepSearch(string zipcode)
        {
            // Same flow as viaCepSearch against ApiCEP, with success read from its ok flag. The
            // result leaves Ibgecode, StateIbgecode and the coordinates unset.
            ZipcodeAddressInfo response = new ZipcodeAddressInfo();

            //Search the address on apicep page
            var url = string.Format("https://ws.apicep.com/cep/{0}.json", Application.OnlyNumbers(zipcode).PadLeft(8, '0'));
            var client = new RestClient(url);
            var request = new RestRequest();

            var apiResponse = client.Execute(request);
            ApiCepZipcodeAddressInfo content = new ApiCepZipcodeAddressInfo();

            //return on web
            if (apiResponse.Content == null || apiResponse.Content == string.Empty)
                return null;
            else
            {
                content = JsonHelper.Deserialize<ApiCepZipcodeAddressInfo>(apiResponse.Content);

                if (content.ok)
                {
                    response = new ZipcodeAddressInfo() { Address = content.address, Neighborhood = content.district, City = content.city, State = content.state, Zipcode = content.code };
                    return response;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Obtem a latitude e longitude do endereço via API.
        /// Documentação: https://developers.google.com/maps/documentation/geocoding/get-api-key
        /// Api Key: ?? se der erro entre no console.cloud.google.com/apis
        /// </summary>
        public ZipcodeAddressInfo LatLongGet(string address, string number, string neighborhood, string city, string state)
        {
            // Checks run in parameter order, and the first empty value throws
            // ArgumentNullException naming it.
            if (string.IsNullOrEmpty(address))
                throw new ArgumentNullException("address");
            else if (string.IsNullOrEmpty(number))
                throw new ArgumentNullException("number");
            else if (string.IsNullOrEmpty(neighborhood))
                throw new ArgumentNullException("neighborhood");
            else if (string.IsNullOrEmpty(city))
                throw new ArgumentNullException("city");
            else if (string.IsNullOrEmpty(state))
                throw new ArgumentNullException("state");

            var apikey = Configuration.GetString("Google:APIGeocoding");

            var client = new RestClient("https://maps.googleapis.com/maps/api/geocode/json");
            var request = new RestRequest();
            //format the parameters
            string endereco = (number + "+" + address + "+" + neighborhood + ", " + city + ", " + state).Replace(" ", "+");

            // Joins number, street and neighborhood with '+', then city and state after commas,
            // and turns every space into '+'. ("Rua A", "10", "Centro", "X", "SP") gives
            // "10+Rua+A+Centro,+X,+SP".
            request.AddParameter("address", endereco);
            request.AddParameter("key", apikey);

            var response = client.Execute<GoogleGeoCode>(request);

            // An error_message in the body is raised first, even on HTTP success. A failed request
            // throws next. Then a response with no first result, no address components or no
            // location throws.
            if (response.Data != null && !string.IsNullOrEmpty(response.Data.error_message))
            {
                throw new Exception(response.Data.error_message);
            }

            if (!response.IsSuccessful)
            {
                throw new Exception($"StatusCode: {response.StatusCode} - Content: {response.Content}");
            }

            var data = response.Data?.results?.FirstOrDefault();
            if (data == null || data.address_components == null || data.geometry == null || data.geometry.location == null)
            {
                throw new Exception("Ocorreu um erro ao obter dados de GeoLocalização");
            }

            // Only the first geocoding result is used. Each field comes from the first component
            // whose first listed type matches. A component with the wanted type later in its types
            // list is not picked, and an unmatched field stays null.
            ZipcodeAddressInfo resultado = new ZipcodeAddressInfo();

            //recupera a rua da lista de address
            resultado.Address = data.address_components?.FirstOrDefault(x => x.types?.FirstOrDefault().EqualsIgnoreCase("premise") == true)?.long_name;
            //recupera o bairro da lista de address
            resultado.Neighborhood = data.address_components?.FirstOrDefault(x => x.types?.FirstOrDefault().EqualsIgnoreCase("locality") == true)?.long_name;
            //recupera a cidade da lista de address
            resultado.City = data.address_components?.FirstOrDefault(x => x.types?.FirstOrDefault().EqualsIgnoreCase("administrative_area_level_2") == true)?.long_name;
            //recupe o estado da  lista de address
            resultado.State = data.address_components?.FirstOrDefault(x => x.types?.FirstOrDefault().EqualsIgnoreCase("administrative_area_level_1") == true)?.short_name;
            //recupera o cep da lista de address
            resultado.Zipcode = data.address_components?.FirstOrDefault(x => x.types?.FirstOrDefault().EqualsIgnoreCase("postal_code") == true)?.long_name;

            //pesquisa as coordenadas
            resultado.Latitude = data.geometry.location.lat;
            resultado.Longitude = data.geometry.location.lng;

            return resultado;
        }
    }
}
