// Hand-written WCF client for the licence server's SOAP web service (WebLisansService.asmx),
// in the shape svcutil generates: document/literal SOAP 1.1, namespace http://tempuri.org/.
// Only the operations the code calls.
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;

namespace LisansService
{
    /// <summary>
    /// The contract's Namespace is the XML namespace of every request and response element below.
    /// ConfigurationName is the key a configuration-based endpoint would be looked up by. The
    /// constructor shown instead takes its binding and address directly.
    /// </summary>
    [ServiceContract(Namespace = "http://tempuri.org/", ConfigurationName = "LisansService.WebLisansServiceSoap")]
    public interface WebLisansServiceSoap
    {
        /// <summary>
        /// Action becomes the SOAPAction header the service dispatches on. ReplyAction "*" accepts
        /// a reply whatever action it carries, so the reply is matched only by its body.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/CepLisansKayit", ReplyAction = "*")]
        Task<CepLisansKayitResponse> CepLisansKayitAsync(CepLisansKayitRequest request);

        /// <summary>
        /// The login call follows the same pattern: its own SOAPAction, with any reply action
        /// accepted.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/CepLisansLogin", ReplyAction = "*")]
        Task<CepLisansLoginResponse> CepLisansLoginAsync(CepLisansLoginRequest request);

        /// <summary>
        /// The user-count check has its own action and uses the same wildcard reply matching as the
        /// other two operations.
        /// </summary>
        [OperationContract(Action = "http://tempuri.org/MobilSatisKullaniciSayisiKontrol", ReplyAction = "*")]
        Task<MobilSatisKullaniciSayisiKontrolResponse> MobilSatisKullaniciSayisiKontrolAsync(MobilSatisKullaniciSayisiKontrolRequest request);
    }

    [MessageContract(IsWrapped = false)]
    public partial class CepLisansKayitRequest
    {
        [MessageBodyMember(Name = "CepLisansKayit", Namespace = "http://tempuri.org/", Order = 0)]
        public CepLisansKayitRequestBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public partial class CepLisansKayitRequestBody
    {
        /// <summary>
        /// Order fixes the sequence of child elements, which document/literal schemas check.
        /// EmitDefaultValue false means a null string is left out of the XML entirely instead of
        /// being sent as an empty or nil element.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string Sifre;
        [DataMember(EmitDefaultValue = false, Order = 1)] public string LisansKodu;
        [DataMember(EmitDefaultValue = false, Order = 2)] public string FirmaAdi;
        [DataMember(EmitDefaultValue = false, Order = 3)] public string Yetkili;
        [DataMember(EmitDefaultValue = false, Order = 4)] public string Imei;
        [DataMember(EmitDefaultValue = false, Order = 5)] public string CihazAdi;
    }

    [MessageContract(IsWrapped = false)]
    public partial class CepLisansKayitResponse
    {
        /// <summary>
        /// The reply is read from an element named CepLisansKayitResponse in the same namespace.
        /// Body stays null if the reply has no such element.
        /// </summary>
        [MessageBodyMember(Name = "CepLisansKayitResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public CepLisansKayitResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public partial class CepLisansKayitResponseBody
    {
        /// <summary>
        /// The service's answer arrives as one plain string. Interpreting it is left to whoever
        /// awaits the call.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string CepLisansKayitResult;
    }

    [MessageContract(IsWrapped = false)]
    public partial class CepLisansLoginRequest
    {
        /// <summary>
        /// The login request's body element is named CepLisansLogin, built the same way as the
        /// registration request.
        /// </summary>
        [MessageBodyMember(Name = "CepLisansLogin", Namespace = "http://tempuri.org/", Order = 0)]
        public CepLisansLoginRequestBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public partial class CepLisansLoginRequestBody
    {
        /// <summary>
        /// The login sends three of the six registration fields, in this order. Null fields are
        /// omitted in the same way.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string Sifre;
        [DataMember(EmitDefaultValue = false, Order = 1)] public string LisansKodu;
        [DataMember(EmitDefaultValue = false, Order = 2)] public string Imei;
    }

    [MessageContract(IsWrapped = false)]
    public partial class CepLisansLoginResponse
    {
        [MessageBodyMember(Name = "CepLisansLoginResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public CepLisansLoginResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public partial class CepLisansLoginResponseBody
    {
        /// <summary>
        /// The login outcome is likewise a single string, read from the CepLisansLoginResult
        /// element.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string CepLisansLoginResult;
    }

    [MessageContract(IsWrapped = false)]
    public partial class MobilSatisKullaniciSayisiKontrolRequest
    {
        [MessageBodyMember(Name = "MobilSatisKullaniciSayisiKontrol", Namespace = "http://tempuri.org/", Order = 0)]
        public MobilSatisKullaniciSayisiKontrolRequestBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public partial class MobilSatisKullaniciSayisiKontrolRequestBody
    {
        /// <summary>
        /// These three strings are the only inputs of the user-count check, serialized in this
        /// order.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string LisansNumarasi;
        [DataMember(EmitDefaultValue = false, Order = 1)] public string SeriNo;
        [DataMember(EmitDefaultValue = false, Order = 2)] public string Key;
    }

    [MessageContract(IsWrapped = false)]
    public partial class MobilSatisKullaniciSayisiKontrolResponse
    {
        [MessageBodyMember(Name = "MobilSatisKullaniciSayisiKontrolResponse", Namespace = "http://tempuri.org/", Order = 0)]
        public MobilSatisKullaniciSayisiKontrolResponseBody Body;
    }

    [DataContract(Namespace = "http://tempuri.org/")]
    public partial class MobilSatisKullaniciSayisiKontrolResponseBody
    {
        /// <summary>
        /// The check's answer is one string from the MobilSatisKullaniciSayisiKontrolResult
        /// element.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 0)] public string MobilSatisKullaniciSayisiKontrolResult;
    }

    public partial class WebLisansServiceSoapClient : ClientBase<WebLisansServiceSoap>, WebLisansServiceSoap
    {
        /// <summary>
        /// ClientBase builds the channel from this binding and address when it is first needed. The
        /// binding must speak the same SOAP version the service expects.
        /// </summary>
        public WebLisansServiceSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        /// <summary>
        /// The explicit interface members forward request objects to ClientBase's Channel proxy,
        /// which serializes them. They are reachable only through the interface, as the flat
        /// overloads below use them.
        /// </summary>
        Task<CepLisansKayitResponse> WebLisansServiceSoap.CepLisansKayitAsync(CepLisansKayitRequest request) => Channel.CepLisansKayitAsync(request);
        Task<CepLisansLoginResponse> WebLisansServiceSoap.CepLisansLoginAsync(CepLisansLoginRequest request) => Channel.CepLisansLoginAsync(request);
        Task<MobilSatisKullaniciSayisiKontrolResponse> WebLisansServiceSoap.MobilSatisKullaniciSayisiKontrolAsync(MobilSatisKullaniciSayisiKontrolRequest request) => Channel.MobilSatisKullaniciSayisiKontrolAsync(request);

        /// <summary>
        /// Wraps the six loose arguments into request and body objects and sends them through the
        /// explicit member. Any argument passed as null is dropped from the XML.
        /// </summary>
        public Task<CepLisansKayitResponse> CepLisansKayitAsync(string Sifre, string LisansKodu, string FirmaAdi, string Yetkili, string Imei, string CihazAdi) =>
            ((WebLisansServiceSoap)this).CepLisansKayitAsync(new CepLisansKayitRequest { Body = new CepLisansKayitRequestBody { Sifre = Sifre, LisansKodu = LisansKodu, FirmaAdi = FirmaAdi, Yetkili = Yetkili, Imei = Imei, CihazAdi = CihazAdi } });

        /// <summary>
        /// Builds the login request from three arguments the same way.
        /// </summary>
        public Task<CepLisansLoginResponse> CepLisansLoginAsync(string Sifre, string LisansKodu, string Imei) =>
            ((WebLisansServiceSoap)this).CepLisansLoginAsync(new CepLisansLoginRequest { Body = new CepLisansLoginRequestBody { Sifre = Sifre, LisansKodu = LisansKodu, Imei = Imei } });

        /// <summary>
        /// Builds the user-count request from its three arguments the same way.
        /// </summary>
        public Task<MobilSatisKullaniciSayisiKontrolResponse> MobilSatisKullaniciSayisiKontrolAsync(string LisansNumarasi, string SeriNo, string Key) =>
            ((WebLisansServiceSoap)this).MobilSatisKullaniciSayisiKontrolAsync(new MobilSatisKullaniciSayisiKontrolRequest { Body = new MobilSatisKullaniciSayisiKontrolRequestBody { LisansNumarasi = LisansNumarasi, SeriNo = SeriNo, Key = Key } });
    }
}
