/*
 * Announces a visualization change. The flag, false by default, additionally marks a change to the
 * user program.
 */
using CommandProcessor;

namespace VisualizationContext.Messages.Events
{
    public sealed class VisualizationModifiedEvent : Event
    {
      public bool UserProgramHasBeenChanged { get; }

      public VisualizationModifiedEvent(bool userProgramHasBeenChanged = false)
      {
        UserProgramHasBeenChanged = userProgramHasBeenChanged;
      }
    }
}
