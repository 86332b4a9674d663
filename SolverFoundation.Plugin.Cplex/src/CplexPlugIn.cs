/*
 * Declares the option enums and the output callback type used by the plug-in. Every enum member
 * has an explicit integer value, so casting to or from int always gives the same number.
 */
namespace SolverFoundation.Plugin.Cplex
{
    public enum Reduction
    {
        PrimalAndDual = 0,
        DualOnly = 1,
        PrimalOnly = 2,
        NoPrimalOrDual = 3
    };

    public enum OffOn
    {
        Off = 0,
        On = 1
    };

    /// <summary>
    /// Auto is 0 here, while 0 means Off in OffOn. So the int 1 means On in OffOn but Off in
    /// AutoOffOn; convert between these enums by name, not by number.
    /// </summary>
    public enum AutoOffOn
    {
        Auto = 0,
        Off = 1,
        On = 2
    };

    /// <summary>
    /// Auto sits at 1, between No and Yes, unlike the Auto-first layout of AutoOffOn.
    /// </summary>
    public enum PresolveDual
    {
        No = 0,
        Auto = 1,
        Yes = 2
    };

    public enum ParallelMode
    {
        Opportunistic = 0,
        Auto = 1,
        Deterministic = 2
    };

    public enum PrimalPricing
    {
        Partial = 0,
        Auto = 1,
        Devex = 2,
        Steep = 3,
        SteepQuickStart = 4,
        Full = 5,
    };

    /// <summary>
    /// Auto is 0 here but 1 in PrimalPricing, and Devex is 5 here but 2 there.
    /// </summary>
    public enum DualPricing
    {
        Auto = 0,
        Full = 1,
        Steep = 2,
        FullSteep = 3,
        SteepQuickStart = 4,
        Devex = 5,
    };

    /// <summary>
    /// None is 0, so default(AlgorithmKind) or an unset field reads as None, not Automatic.
    /// </summary>
    public enum AlgorithmKind
    {
        None = 0,
        Automatic = 1,
        Primal = 2,
        Dual = 3,
        Network = 4,
        Barrier = 5,
        Sifting = 6,
        Concurrent = 7
    };

    public enum NetworkPricing
    {
        Auto = 0,
        Partial = 1,
        MultiplePartial = 2,
        SortedMultiplePartial = 3
    };

    public enum VariableSelection
    {
        MinimalInfeasibility = 0,
        Default = 1,
        MaximalInfeasibility = 2,
        PseudoCost = 3,
        StrongBranching = 4,
        PseudoReducedCost = 5
    };

    public enum BranchFirst
    {
        Down = 0,
        Auto = 1,
        Up = 2
    };

    public enum NodeSelection
    {
        DepthFirstSearch = 0,
        BestBound = 1,
        BestEstimate = 2,
        BestEstimateAlt = 3
    };

    public enum MIPEmphasis
    {
        Balanced = 0,
        Feasibility = 1,
        Optimality = 2,
        BestBound = 3,
        HiddenFeasibility = 4
    };

    public enum BarrierOrder
    {
        Auto = 0,
        ApproximateMinDegree = 1,
        ApproximateMinFill = 2,
        NestedDissection = 3
    };

    public enum Ordering
    {
        Cost = 0,
        Bounds = 1,
        ScaledCost = 2
    };

    public enum Write
    {
        Auto = 0,
        AllVariables = 1,
        DiscreteVariables = 2,
        NonzeroVariables = 3,
        NonzeroDescreteVariables = 4
    };

    /// <summary>
    /// Each call receives one string and returns nothing.
    /// </summary>
    public delegate void OutputFunction( string str );
}
