/*
 * Direction of a variable binding. None is zero, so a default value means no binding.
 */
namespace VisualizationContext.Messages
{
    public enum VariableBindingDirection
    {
        None =0,
        Read,
        Write,
        ReadWrite,
    }

}
