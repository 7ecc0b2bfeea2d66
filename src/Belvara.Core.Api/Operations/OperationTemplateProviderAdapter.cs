/*
 * Exposes a typed operation template provider as IOperationTemplateProviderAdapter, keyed by
 * ProviderName. GetTemplates passes through; ApplyTemplate, ApplyDefaultTemplate and
 * ResetOperation first downcast the operation to IOperationWithDetail<TOperationDetails,
 * TRequest>. ApplyTemplate has two overloads: one passes a template id, the other a request object
 * that is also cast to TRequest. Any mismatched argument throws InvalidCastException before the
 * provider is called.
 */
using System.Collections.Generic;
using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.Operations;

public class OperationTemplateProviderAdapter<TOperationDetails, TRequest>(
    IOperationTemplateProvider<TOperationDetails, TRequest> templateProvider)
    : IOperationTemplateProviderAdapter
    where TOperationDetails : new()
    where TRequest : new()
{
    public string Key => templateProvider.ProviderName;

    public IEnumerable<IOperationTemplate> GetTemplates()
    {
        return templateProvider.GetTemplates();
    }

    public void ApplyTemplate(IOperationWithDetail operation, string templateId)
    {
        templateProvider.ApplyTemplate((IOperationWithDetail<TOperationDetails, TRequest>)operation, templateId);
    }

    public void ApplyDefaultTemplate(IOperationWithDetail operation)
    {
        templateProvider.ApplyDefaultTemplate((IOperationWithDetail<TOperationDetails, TRequest>)operation);
    }

    public void ApplyTemplate(IOperationWithDetail operation, object request)
    {
        templateProvider.ApplyTemplate((IOperationWithDetail<TOperationDetails, TRequest>)operation, (TRequest)request);
    }

    public void ResetOperation(IOperationWithDetail operation)
    {
        templateProvider.ResetOperation((IOperationWithDetail<TOperationDetails, TRequest>)operation);
    }
}
