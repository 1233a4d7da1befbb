/*
 * Exception for intersecting variable addresses that can also carry the ids of the variables
 * involved.
 */
using System;
using System.Runtime.Serialization;

namespace MasterModbus.Application
{
    public class VariableAddressesIntersectedException : Exception
    {
        /// <summary>
        /// This is null unless the exception was built with the message-and-ids constructor; the
        /// array is kept as passed in.
        /// </summary>
        public Guid[] IntersectedVariableGuids { get; }
        public VariableAddressesIntersectedException()
        {
        }

        public VariableAddressesIntersectedException(string message, Guid[] intersectedVariableGuids)
            : base(message)
        {
            IntersectedVariableGuids = intersectedVariableGuids;
        }

        public VariableAddressesIntersectedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected VariableAddressesIntersectedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
