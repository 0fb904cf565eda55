// Stand-in for the Billing module's account code tables (Welririx.Billing), another module of the product.
using Welririx.Core.Data;

namespace Welririx.Billing
{
    /// <summary>An account area.</summary>
    public interface IArea : ICodeComponent
    {
    }

    /// <summary>An account class.</summary>
    public interface IClass : ICodeComponent
    {
    }

    /// <summary>A billing cycle.</summary>
    public interface ICycle : ICodeComponent
    {
    }

    /// <summary>An account group.</summary>
    public interface IAccountGroup : ICodeComponent
    {
    }

    /// <summary>An account subgroup.</summary>
    public interface ISubGroup : ICodeComponent
    {
    }

    /// <summary>An account area of the store's Area table.</summary>
    public class Area : CodeComponent, IArea
    {
        public Area() : base("Area")
        {
        }
    }

    /// <summary>An account class of the store's Class table.</summary>
    public class Class : CodeComponent, IClass
    {
        public Class() : base("Class")
        {
        }
    }

    /// <summary>A billing cycle of the store's Cycle table.</summary>
    public class Cycle : CodeComponent, ICycle
    {
        public Cycle() : base("Cycle")
        {
        }
    }

    /// <summary>An account group of the store's AccountGroup table.</summary>
    public class AccountGroup : CodeComponent, IAccountGroup
    {
        public AccountGroup() : base("AccountGroup")
        {
        }
    }

    /// <summary>An account subgroup of the store's SubGroup table.</summary>
    public class SubGroup : CodeComponent, ISubGroup
    {
        public SubGroup() : base("SubGroup")
        {
        }
    }
}
