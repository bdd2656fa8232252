/// <summary>
/// Marks the cell renderers of the document grids that host a drop-down list in their cell (the rating cell).
/// </summary>
public interface IDropDownCellHost
{
}
