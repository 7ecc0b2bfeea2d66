/*
 * Ties the UrlEncodedForm content type to the inline storage base, typed over
 * UrlEncodedFormRequestContent.
 */
using Belvara.Data.Api.FileSystem;
using Belvara.Rest.Data.Models;
using Belvara.Rest.Data.Models.RequestContent;

namespace Belvara.Rest.Data.RequestContentStorage;

public class UrlEncodedRequestContentStorage : InlineRequestContentStorage<UrlEncodedFormRequestContent>
{
	public override RestRequestContentType RequestContentType => RestRequestContentType.UrlEncodedForm;
}
