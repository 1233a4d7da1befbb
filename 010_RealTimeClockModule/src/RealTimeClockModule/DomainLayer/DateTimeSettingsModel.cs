using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using System;
using System.Collections.Generic;

namespace RealTimeClockModule.DomainLayer
{
    /// <summary>The device's date, time and time zone as edited in the module</summary>
    public class DateTimeSettingsModel : IModelInfo
    {
        #region Ctor
        public DateTimeSettingsModel(INodeContainerFactory nodeContainerFactory)
        {
            _factory = nodeContainerFactory ?? throw new ArgumentNullException(paramName: nameof(nodeContainerFactory));
            ParentModelInfo = null;
            TimeZone = TimeZoneInfo.Local;
            DateTime = DateTime.Now;
        }
        #endregion Ctor

        #region Properties
        public DateTime DateTime { get; set; }

        public TimeZoneInfo TimeZone { get; set; }
        #endregion Properties

        #region IModelInfo
        public bool IsModified { get => false; set { } }

        public IModelInfo ParentModelInfo { get; }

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
