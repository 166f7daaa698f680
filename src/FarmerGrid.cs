using EduUtils.GameUtil;

/// <summary>
/// A class that extends the genereic <see cref="GridRepGenereic{T, Y}"/> 
/// class for FarmerLevel use.
/// </summary>
public class FarmerGrid : GridRepGenereic<FarmerGridElement, MultiDimensionalFarmerElementArray>
{

}
