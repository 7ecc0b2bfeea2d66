/*
 * Implements the product key client by turning each call into a RestEase request. The method's
 * MethodInfo is looked up once and cached in a static field. A RequestInfo is then built with the
 * POST verb and a fixed path, and the metadata is attached as a serialized body. The IRequester
 * sends the request and completes without a result value. The constructor is marked obsolete as an
 * error, so instances come from RestClient.For rather than direct construction.
 */
namespace Belvara.Core.Account.Membreco.RestEaseGeneratedTypes
{
#pragma warning disable
    /// <inheritdoc />
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal class Implementation_1_IMembrecoProductKeysClient
        : IMembrecoProductKeysClient
    {
        /// <summary>
        /// Supplied by RestEase; every request from this instance is sent through it.
        /// </summary>
        private readonly global::RestEase.IRequester requester;

        /// <inheritdoc />
        [global::System.Obsolete("Do not use this type directly. Use RestClient.For<IMembrecoProductKeysClient>(...)", true)]
        public Implementation_1_IMembrecoProductKeysClient(global::RestEase.IRequester requester)
        {
            this.requester = requester;
        }

        /// <summary>
        /// Static, so it is shared by all instances and filled on the first Activate call.
        /// </summary>
        private static global::System.Reflection.MethodInfo methodInfo_Activate;
        /// <inheritdoc />
        public global::System.Threading.Tasks.Task Activate(global::Belvara.Core.Account.Membreco.MembrecoProductKeyMetadata metadata)
        {
            // The lambda only picks out Activate so the helper can resolve its MethodInfo; later
            // calls reuse the cached value.
            if (methodInfo_Activate == null)
                methodInfo_Activate = global::RestEase.Implementation.ImplementationHelpers.GetInterfaceMethodInfo<IMembrecoProductKeysClient, global::System.Threading.Tasks.Task>(x => x.Activate(default(global::Belvara.Core.Account.Membreco.MembrecoProductKeyMetadata)));
            // The path here must stay identical to the one in the interface attribute.
            var requestInfo = new global::RestEase.Implementation.RequestInfo(global::System.Net.Http.HttpMethod.Post, "/api/v1/product-keys/activate", methodInfo_Activate);
            // Serialized tells RestEase to run the metadata through its configured body
            // serializer.
            requestInfo.SetBodyParameterInfo<global::Belvara.Core.Account.Membreco.MembrecoProductKeyMetadata>(global::RestEase.BodySerializationMethod.Serialized, metadata);
            // The returned Task finishes when the HTTP call does; no response content is turned
            // into a result.
            return requester.RequestVoidAsync(requestInfo);
        }

        private static global::System.Reflection.MethodInfo methodInfo_Deactivate;
        /// <inheritdoc />
        public global::System.Threading.Tasks.Task Deactivate(global::Belvara.Core.Account.Membreco.MembrecoProductKeyMetadata metadata)
        {
            // Same steps as Activate; only the path and the cached MethodInfo differ.
            if (methodInfo_Deactivate == null)
                methodInfo_Deactivate = global::RestEase.Implementation.ImplementationHelpers.GetInterfaceMethodInfo<IMembrecoProductKeysClient, global::System.Threading.Tasks.Task>(x => x.Deactivate(default(global::Belvara.Core.Account.Membreco.MembrecoProductKeyMetadata)));
            var requestInfo = new global::RestEase.Implementation.RequestInfo(global::System.Net.Http.HttpMethod.Post, "/api/v1/product-keys/deactivate", methodInfo_Deactivate);
            requestInfo.SetBodyParameterInfo<global::Belvara.Core.Account.Membreco.MembrecoProductKeyMetadata>(global::RestEase.BodySerializationMethod.Serialized, metadata);
            return requester.RequestVoidAsync(requestInfo);
        }

    }
#pragma warning restore
} // end of RestEaseGeneratedNamespace
