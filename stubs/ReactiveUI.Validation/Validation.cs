// Stand-in for ReactiveUI.Validation, which no registry serves: the two types the view models name. They add
// no validation rule, so the context holds none.
namespace ReactiveUI.Validation.Contexts
{
    public class ValidationContext
    {
    }
}

namespace ReactiveUI.Validation.Abstractions
{
    using ReactiveUI.Validation.Contexts;

    public interface IValidatableViewModel
    {
        ValidationContext ValidationContext { get; }
    }
}
