/*
 * Endpoint behavior, also usable as a configuration extension element, that gives operations a
 * serializer behavior which adds the operation's known types to every DataContractSerializer it
 * creates. Validate and AddBindingParameters both walk the contract's operations and attach a
 * Serializer to each one. The two Apply methods do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;

namespace GarneVio.RemoteServices
{
    /// <summary>
    /// Hands each operation's known types (the contract's ServiceKnownType) to its serializer. Mono's message formatter
    /// leaves them out for synchronous operations; named in the configuration of the endpoints, client and service.
    /// </summary>
    public class KnownTypesBehavior : BehaviorExtensionElement, IEndpointBehavior
    {
        /// <summary>
        /// BehaviorType and CreateBehavior let the configuration system build this behavior when an
        /// endpoint configuration names the extension.
        /// </summary>
        public override Type BehaviorType
        {
            get { return typeof(KnownTypesBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new KnownTypesBehavior();
        }

        public void Validate(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                // Find also matches derived types. An operation that already has such a behavior,
                // including a Serializer from an earlier pass, gets none, so no duplicate is
                // added.
                if (operation.Behaviors.Find<DataContractSerializerOperationBehavior>() == null)
                {
                    operation.Behaviors.Add(new Serializer(operation));
                }
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
            // Repeats Validate's pass, so the serializers are attached from either hook.
            Validate(endpoint);
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        private sealed class Serializer : DataContractSerializerOperationBehavior
        {
            /// <summary>
            /// The description itself is kept, so its KnownTypes list is read each time a
            /// serializer is created.
            /// </summary>
            private readonly OperationDescription operation;

            public Serializer(OperationDescription operation) : base(operation)
            {
                this.operation = operation;
            }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                // Merges the given known types with the operation's. A null list counts as empty,
                // and Union drops duplicates; e.g. {A,B} with {B,C} gives A,B,C.
                return new DataContractSerializer(type, name, ns, (knownTypes ?? new Type[0]).Union(operation.KnownTypes));
            }

            public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
            {
                // Same merge for the overload that takes XmlDictionaryString names.
                return new DataContractSerializer(type, name, ns, (knownTypes ?? new Type[0]).Union(operation.KnownTypes));
            }
        }
    }
}
