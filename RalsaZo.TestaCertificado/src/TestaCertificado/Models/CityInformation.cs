/*
 * Holds one city's record (state and city names, two integer codes and a capital flag), filled by
 * the constructor and changeable afterwards through public setters.
 */
namespace RalsaZo.TestaCertificado.Models
{
    public partial class CityInformation
    {
        #region Public properties

        public string State { get; set; }
        public string City { get; set; }
        public int StateIbgeCode { get; set; }
        public int CityIbgeCode { get; set; }
        public bool IsCapital { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Omitting isCapital stores false, so a city counts as a capital only when true is passed;
        /// no argument is checked, so null names and any code values are kept as given.
        /// </summary>
        public CityInformation(string state, string city, int stateIbgeCode, int cityIbgeCode, bool isCapital = false)
        {
            State = state;
            City = city;
            StateIbgeCode = stateIbgeCode;
            CityIbgeCode = cityIbgeCode;
            IsCapital = isCapital;
        }

        #endregion
    }
}
