#region Usings

using Newtonsoft.Json;

#endregion

namespace RalsaZo.Models.Common
{
    /// <summary>
    /// Contém as propriedades e comportamentos relativas às configurações da aplicações
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ApplicationConfiguration
    {
        #region Attributes

        /// <summary>
        /// With opt-in serialization only members marked JsonProperty are read or written, so mark
        /// any new field too.
        /// </summary>
        [JsonProperty]
        public string ds_ralsazo_desktop_version { get; set; }

        #endregion

    }
}
