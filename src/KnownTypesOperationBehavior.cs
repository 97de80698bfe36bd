using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Mono's WCF does not use [ServiceKnownType] on synchronous operations, so an object[] in an
    /// object parameter or result fails with "Type 'System.Object[]' ... is not expected" on the
    /// side that writes it. This serializer behaviour passes the operation's [ServiceKnownType]
    /// types. It is added only to operations that have no DataContractSerializerOperationBehavior,
    /// so under .NET Framework, where every operation has the stock one, nothing changes.
    /// </summary>
    public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
    {
        private readonly Type[] knownTypes;

        public KnownTypesOperationBehavior(OperationDescription operation)
            : base(operation)
        {
            knownTypes = operation.SyncMethod.GetCustomAttributes(typeof(ServiceKnownTypeAttribute), true)
                .Cast<ServiceKnownTypeAttribute>().Select(attribute => attribute.Type).ToArray();
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Concat(this.knownTypes).ToList());
        }

        /// <summary>
        /// Adds the behaviour to each operation of the endpoint's contract that has no serializer
        /// behaviour.
        /// </summary>
        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                if (operation.Behaviors.Find<DataContractSerializerOperationBehavior>() == null)
                    operation.Behaviors.Add(new KnownTypesOperationBehavior(operation));
            }
        }
    }
}
