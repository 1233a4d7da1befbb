/*
 * Builds the node container for a model by returning a PasswordPresenter that is wired to the
 * host, the model and a new PasswordControlFactory. A null model, or a host that does not
 * implement IPasswordConteinerHost, throws InvalidOperationException with the parameter name as
 * the message.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ExternalInterfaces;
using PasswordModule.DomainLayer;
using System;

namespace PasswordModule.ApplicationLayer.Factories
{
    /// <summary>
    /// Creates password conatiner
    /// </summary>
    /// <seealso cref="Jalmenex.ExternalInterfaces.INodeContainerFactory" />
    class PasswordNodeContainerFactory : INodeContainerFactory
    {
        public INodeContainer CreateNodeContainer(IModelInfo model, IModuleHost host)
        {
            if (model == null)
            {
                throw new InvalidOperationException(message: nameof(model));
            }
            // The pattern match checks the host type and binds the cast in one step, and a null
            // host fails it too.
            if (!(host is IPasswordConteinerHost passwordConteinerHost))
            {
                throw new InvalidOperationException(nameof(host));
            }

            return new PasswordPresenter(passwordConteinerHost: passwordConteinerHost, model: model, controlFactory: new PasswordControlFactory());
        }

    }
}
