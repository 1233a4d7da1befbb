/*
 * Builds a clock presenter for a tree node after checking that the generic model and host are this
 * module's own types. One view factory is shared by every presenter it creates.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;

using RealTimeClockModule.DomainLayer;

using System;

namespace RealTimeClockModule.ApplicationLayer
{
    public class DateTimeSettingsPresenterFactory : INodeContainerFactory
    {
        private readonly IDateTimeSettingsViewFactory _viewFactory;

        public DateTimeSettingsPresenterFactory(IDateTimeSettingsViewFactory viewFactory)
        {
            _viewFactory = viewFactory;
        }

        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            // A wrong type throws InvalidOperationException whose message is only the parameter
            // name.
            if (model is not DateTimeSettingsModel dateTimeModel)
            {
                throw new InvalidOperationException(nameof(model));
            }

            if (host is not IDateTimeContainerHost dateTimeHost)
            {
                throw new InvalidOperationException(nameof(host));
            }

            return new DateTimeSettingsPresenter(dateTimeModel, dateTimeHost, _viewFactory);
        }
    }
}
