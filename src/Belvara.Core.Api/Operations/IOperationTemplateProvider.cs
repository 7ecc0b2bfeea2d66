using Belvara.Data.Api.Models;
using Belvara.Infra.Api.Adapters;

namespace Belvara.Core.Api.Operations;

/// <summary>
/// Operation template providers (e.g. Describe in the GrpcPlugin) provide a list of templates that can be applied, based on
/// the current state of the API configuration.
/// As an example, the TemplateProvider could dynamically offer templates for each Describe endpoint.
/// </summary>
/// <remarks>An exception happening when applying an template will display an error message.</remarks>
public interface IOperationTemplateProviderAdapter : IAdapter<string>
{
    /// <summary>
    /// Gets all available templates for the current environment.
    /// </summary>
    /// <returns>The templates.</returns>
    IEnumerable<IOperationTemplate> GetTemplates();

    /// <summary>
    /// Applies the template with the given id to the operation.
    /// </summary>
    /// <param name="operation">The operation to apply the template to.</param>
    /// <param name="templateId">The template id.</param>
    /// <exception cref="ArgumentNullException">templateId is null</exception>
    /// <exception cref="InvalidOperationException">Unknown template id</exception>
    void ApplyTemplate(IOperationWithDetail operation, string templateId);

    /// <summary>
    /// Applies the default template to the operation.
    /// The definition of the default template is dependent on the provider implementation.
    /// </summary>
    /// <param name="operation">The operation to apply the template to.</param>
    void ApplyDefaultTemplate(IOperationWithDetail operation);

    /// <summary>
    /// Applies the template to the operation with the given request.
    /// This gets invoked when the original operation has not changed.
    /// </summary>
    /// <param name="operation">The operation to apply the template to.</param>
    /// <param name="request">The original request.</param>
    void ApplyTemplate(IOperationWithDetail operation, object request);

    /// <summary>
    /// Resets the operation by removing configuration that was added by the plugin.
    /// </summary>
    /// <param name="operation">The operation to reset.</param>
    void ResetOperation(IOperationWithDetail operation);
}

/// <summary>
/// A typed base class for operation templates, based on <typeparamref name="TOperationDetails"/> and <typeparamref name="TRequest"/>.
/// </summary>
/// <typeparam name="TOperationDetails">Type with operation details.</typeparam>
/// <typeparam name="TRequest">Type with request information.</typeparam>
public interface IOperationTemplateProvider<TOperationDetails, TRequest>
    where TOperationDetails : new()
    where TRequest : new()
{
    /// <summary>
    /// Gets the name that identifies this provider, e.g. <see cref="GrpcInvokerDataConstants.ProviderName"/>.
    /// </summary>
    string ProviderName { get; }

    /// <summary>
    /// Gets all available templates for the current environment.
    /// </summary>
    /// <returns>The templates.</returns>
    IEnumerable<IOperationTemplate> GetTemplates();

    /// <summary>
    /// Applies the template with the given id to the operation.
    /// </summary>
    /// <param name="operation">The operation to apply the template to.</param>
    /// <param name="templateId">The template id.</param>
    /// <exception cref="ArgumentNullException">templateId is null</exception>
    /// <exception cref="InvalidOperationException">Unknown template id</exception>
    void ApplyTemplate(IOperationWithDetail<TOperationDetails, TRequest> operation, string templateId);

    /// <summary>
    /// Applies the default template to the operation.
    /// The definition of the default template is dependent on the provider implementation.
    /// </summary>
    /// <param name="operation">The operation to apply the template to.</param>
    void ApplyDefaultTemplate(IOperationWithDetail<TOperationDetails, TRequest> operation);

    /// <summary>
    /// Applies the template to the operation with the given request.
    /// This gets invoked when the original operation has not changed.
    /// </summary>
    /// <param name="operation">The operation to apply the template to.</param>
    /// <param name="request">The original request.</param>
    void ApplyTemplate(IOperationWithDetail<TOperationDetails, TRequest> operation, TRequest request);

    /// <summary>
    /// Resets the operation by removing configuration that was added by the plugin.
    /// </summary>
    /// <param name="operation">The operation to reset.</param>
    void ResetOperation(IOperationWithDetail<TOperationDetails, TRequest> operation);
}
