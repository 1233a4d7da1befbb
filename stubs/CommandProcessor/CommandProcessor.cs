// Stand-in for CommandProcessor, the IDE maker's messaging library: commands sent to a
// processor, the results it answers with, and events published through an aggregator.
using System;

namespace CommandProcessor
{
    public abstract class Command
    {
    }

    public abstract class CommandResult
    {
    }

    public abstract class Event
    {
    }

    public interface ICommandProcessor
    {
        CommandResult Handle(Command command);
    }

    public interface IEventHandler
    {
        void Handle(Event @event);
    }

    public interface IEventAggregator
    {
        void Publish(Event @event);

        IDisposable RegisterHandler(IEventHandler handler);
    }

    public sealed class SuccessfulResult : CommandResult
    {
        public static readonly SuccessfulResult Instance = new SuccessfulResult();

        private SuccessfulResult()
        {
        }
    }

    public sealed class ErrorResult : CommandResult
    {
        public ErrorResult(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public sealed class ContractException : Exception
    {
        public ContractException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }

    public static class CommandResultExtensions
    {
        public static CommandResult ThrowIfCommandExecutedWithException(this CommandResult result)
        {
            if (result is ErrorResult error)
                throw new ContractException(error.Exception);
            return result;
        }

        public static T As<T>(this CommandResult result) where T : CommandResult
        {
            return (T)result.ThrowIfCommandExecutedWithException();
        }
    }
}
