/*
 * Creates a VMInformer from the given machine type, information and logger, returning it behind
 * the IVMInformer interface.
 */
using System.Diagnostics.CodeAnalysis;

namespace ZALNOLIA.Surpass.SecureClient.VirtualMachineDetection
{

    [ExcludeFromCodeCoverage]
    public class VMInformerFactory : IVMInformerFactory
    {

        public IVMInformer Create(EVirtualMachine virtualMachine, IInformation information, global::SecureClient.Common.ILogger logger)
        {
            return new VMInformer(virtualMachine, information, logger);
        }
    }

}
