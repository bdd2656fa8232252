/// <summary>
/// Exposes search settings that can be read and replaced.
/// </summary>
public interface ISearchSettingsHolder
{
    SearchSettings SearchSettings {get; set;}
}
