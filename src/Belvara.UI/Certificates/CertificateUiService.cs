/*
 * Bridges UI certificate requests to the core certificate service and converts between UI and core
 * models. Create and update first ask the core for the options type that matches the certificate's
 * Type, because the mapper needs it to build the core model.
 */
using Belvara.UI.Mapping;

namespace Belvara.UI.Certificates;

public class CertificateUiService
{
    private readonly Core.Certificates.CertificateService _service;

    private readonly CertificateMapper _mapper;

    public CertificateUiService(Core.Certificates.CertificateService service, CertificateMapper mapper)
    {
        _service = service;
        _mapper = mapper;
    }

    public Models.Certificates.Certificate GetCertificate(Guid id)
    {
        var model = _service.GetCertificate(id);
        return _mapper.MapToUiCertificate(model);
    }

    public List<Models.Certificates.Certificate> GetCertificates()
    {
        var model = _service.GetCertificates();
        return _mapper.MapToUiCertificates(model);
    }

    public async Task<Models.Certificates.Certificate> CreateCertificate(Models.Certificates.CreateCertificateModel certificate)
    {
        // The options type must be resolved before mapping, since the mapper takes it as an
        // argument alongside the UI model.
        var type = _service.GetCertificateOptionsType(certificate.Type);
        var model = _mapper.MapFromUiCertificate(certificate, type);
        // The mapped result of AddCertificate is returned, so the caller sees the stored
        // certificate rather than its own input.
        var createdModel = await _service.AddCertificate(model);
        return _mapper.MapToUiCertificate(createdModel);
    }

    public async Task<Models.Certificates.Certificate> UpdateCertificate(Models.Certificates.Certificate certificate)
    {
        var type = _service.GetCertificateOptionsType(certificate.Type);
        var model = _mapper.MapFromUiCertificate(certificate, type);
        var updatedModel = await _service.SaveCertificate(model);
        return _mapper.MapToUiCertificate(updatedModel);
    }

    public async Task RemoveCertificate(Guid id)
    {
        await _service.RemoveCertificate(id);
    }
}
