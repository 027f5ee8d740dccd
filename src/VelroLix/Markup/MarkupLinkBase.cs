/*
 * Abstract common base for the link kinds, which only subclasses can construct.
 */
namespace VelroLix.Markup
{
    public abstract class MarkupLinkBase 
    {
        protected MarkupLinkBase() { }
    }
}
