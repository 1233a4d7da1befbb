/*
 * A model with no parent, no device parameters and no children. Its only work is passing
 * node-container creation to the injected factory, and it hands itself to that factory as the
 * model.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using System;
using System.Collections.Generic;

namespace PasswordModule.DomainLayer.Entities
{
    class PasswordSettingsModel : IModelInfo
    {
        #region Ctor
        public PasswordSettingsModel(INodeContainerFactory nodeContainerFactory)
        {
            _factory = nodeContainerFactory ?? throw new ArgumentNullException(paramName: nameof(nodeContainerFactory));
            ParentModelInfo = null;
        }
        #endregion Ctor

        #region IModelInfo
        /// <summary>
        /// Always reports unmodified and ignores assignments, so this model never has pending
        /// changes to save.
        /// </summary>
        public bool IsModified { get => false; set { } }

        public IModelInfo ParentModelInfo { get; }

        /// <summary>
        /// If the injected factory is PasswordNodeContainerFactory, a host that does not implement
        /// IPasswordConteinerHost makes this call throw.
        /// </summary>
        public INodeContainer CreateNodeContainer(IModuleHost host) => _factory.CreateNodeContainer(model: this, host: host);

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            yield break;
        }

        public IList<IModelInfo> GetModelChildren()
        {
            return new List<IModelInfo>(0);
        }
        #endregion IModelInfo

        #region Private
        private readonly INodeContainerFactory _factory; 
        #endregion Private
    }
}
