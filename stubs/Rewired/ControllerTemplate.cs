// A stand-in for Rewired.IControllerTemplate and Rewired.IControllerTemplateAxis, written from this project's callers.
namespace Rewired
{
    public interface IControllerTemplate
    {
    }

    public interface IControllerTemplateAxis
    {
    }
}
