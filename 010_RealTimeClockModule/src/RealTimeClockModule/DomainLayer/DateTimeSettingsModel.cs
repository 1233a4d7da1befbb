/*
 * Holds a device's date, time and time zone, starting from the local zone and current time, and
 * builds its node container through the injected factory, passing itself as the model.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using System;

namespace RealTimeClockModule.DomainLayer
{
    /// <summary>The device's date, time and time zone as edited in the module</summary>
    public class DateTimeSettingsModel : IModelInfo
    {
        #region Ctor
        public DateTimeSettingsModel(INodeContainerFactory nodeContainerFactory)
        {
            // A null factory fails here at construction instead of later in CreateNodeContainer.
            _factory = nodeContainerFactory ?? throw new ArgumentNullException(paramName: nameof(nodeContainerFactory));
            TimeZone = TimeZoneInfo.Local;
            DateTime = DateTime.Now;
        }
        #endregion Ctor

        #region Properties
        public DateTime DateTime { get; set; }

        public TimeZoneInfo TimeZone { get; set; }
        #endregion Properties

        #region IModelInfo
        /// <summary>
        /// Always reports unmodified; assigning to it has no effect.
        /// </summary>
        public bool IsModified { get => false; set { } }

        public INodeContainer CreateNodeContainer(IModuleHost host) => _factory.CreateNodeContainer(model: this, host: host);
        #endregion IModelInfo

        #region Private
        private readonly INodeContainerFactory _factory;
        #endregion Private
    }
}
