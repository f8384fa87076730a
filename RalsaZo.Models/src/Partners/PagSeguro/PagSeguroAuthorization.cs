/*
 * Holds the XML shapes for a PagSeguro authorization request and response, plus a hand-written
 * reader for authorization replies. PagSeguroAuthorization.Create walks the stream with XmlReader.
 * It fills Code from the authorization element and adds one PagSeguroPermission or
 * PagSeguroErrorAuthorization for each permission or error element it meets. The attribute-mapped
 * classes serve XmlSerializer, which takes element names from the XmlElement attributes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RalsaZo.Models.Partners.PagSeguro
{
    [XmlRoot(ElementName = "permissions")]
    public class Permissions
    {
        [XmlElement(ElementName = "code")]
        public string Code { get; set; }
    }

    [XmlRoot(ElementName = "documents")]
    public class Documents
    {
        [XmlElement(ElementName = "document")]
        public Document Document { get; set; }
    
    }

    [XmlRoot(ElementName = "account")]
    public class Account
    {
        [XmlElement(ElementName = "email")]
        public string Email { get; set; }
        [XmlElement(ElementName = "type")]
        public string Type { get; set; }
        [XmlElement(ElementName = "notify")]
        public string Notify { get; set; }

        [XmlElement(ElementName = "person")]
        public Person Person { get; set; }
    }

    /// <summary>
    /// XmlRoot names the document element only when this class is serialized as the root; when it
    /// is a property, the XmlElement name on that property is used instead.
    /// </summary>
    [XmlRoot(ElementName = "authorizationRequest")]
    public class AuthorizationRequest
    {
        [XmlElement(ElementName = "permissions")]
        public Permissions Permissions { get; set; }
        [XmlElement(ElementName = "checkoutCode")]
        public string CheckoutCode { get; set; }
        [XmlElement(ElementName = "account")]
        public Account Account { get; set; }
        [XmlElement(ElementName = "reference")]
        public string Reference { get; set; }
        [XmlElement(ElementName = "redirectURL")]
        public string RedirectURL { get; set; }
        [XmlElement(ElementName = "notificationURL")]
        public string NotificationURL { get; set; }

    }

    [XmlRoot(ElementName = "authorizationRequest")]
    public class AuthorizationResponse
    {
        [XmlElement(ElementName = "code")]
        public string Code { get; set; }
        [XmlElement(ElementName = "date")]
        public string Date { get; set; }
    }


     public class PagSeguroAuthorization
    {        
        /// <summary>
        /// Creates both lists up front, so Create can call Add without null checks, and an input
        /// with no matches yields empty lists and a null Code.
        /// </summary>
        public PagSeguroAuthorization()
        {
            this.Errors = new List<PagSeguroErrorAuthorization>();
            this.Permissions = new List<PagSeguroPermission>();
        }

        public string Code { get; set; }
        
        public List<PagSeguroPermission> Permissions { get; set; }
        
        public List<PagSeguroErrorAuthorization> Errors { get; set; }

        /// <summary>
        /// The caller owns the stream: XmlReader.Create with default settings does not close it
        /// when the reader is disposed.
        /// </summary>
        public static PagSeguroAuthorization Create(System.IO.Stream xmlStream)
        {
            var retorno = new PagSeguroAuthorization();
            
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(xmlStream))
            {
                while (reader.Read())
                {
                    // ReadToFollowing searches forward in document order for the next code
                    // element, not only inside authorization; if none exists the reader reaches
                    // the end and ReadElementContentAsString throws.
                    if (reader.Name == "authorization" && reader.IsStartElement())
                    {
                        if (reader.Name != "code") { reader.ReadToFollowing("code"); }
                        // ReadElementContentAsString returns the text and moves past the end tag,
                        // so the checks below see the node that follows.
                        retorno.Code = reader.ReadElementContentAsString();
                    }
                    // This is a separate if rather than else if, so the node the authorization
                    // branch leaves the reader on is also tested here.
                    if (reader.Name == "permission" && reader.IsStartElement())
                    {
                        var permission = new PagSeguroPermission();

                        // Children are read in the order code, status, lastUpdate; ReadToFollowing
                        // only moves forward, so each permission must list them in that order.
                        if (reader.Name != "code") { reader.ReadToFollowing("code"); }
                        permission.Code = reader.ReadElementContentAsString();

                        if (reader.Name != "status") { reader.ReadToFollowing("status"); }
                        permission.Status = reader.ReadElementContentAsString();

                        if (reader.Name != "lastUpdate") { reader.ReadToFollowing("lastUpdate"); }
                        permission.LastUpdate = reader.ReadElementContentAsString();

                        retorno.Permissions.Add(permission);
                    }
                    else if (reader.Name == "error" && reader.IsStartElement())
                    {
                        var error = new PagSeguroErrorAuthorization();

                        // The same forward-only rule applies: code must come before message in
                        // each error element.
                        if (reader.Name != "code") { reader.ReadToFollowing("code"); }
                        error.Code = reader.ReadElementContentAsString();

                        if (reader.Name != "message") { reader.ReadToFollowing("message"); }
                        error.Message = reader.ReadElementContentAsString();

                        retorno.Errors.Add(error);
                    }
                }

                return retorno;
            }
        }
    }
    
    public class PagSeguroErrorAuthorization
    {
        public string Code { get; set; }
        
        public string Message { get; set; }
    }
    
    public class PagSeguroPermission
    {
        public string Code { get; set; }
        
        public string Status { get; set; }
        
        public string LastUpdate { get; set; }
    }
}
