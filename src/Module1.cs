// Module1.SERT hides the product's own strings; this stand-in decodes nothing and hands back the text it is given.
public static class Module1
{
    /// <summary>
    /// Returns text as given; key does not change the result.
    /// </summary>
    public static string SERT(string text, int key) => text;
}

/// <summary>
/// UI texts with English defaults, read through BaseConfig&lt;TranslationText&gt;.Current by the
/// forms above.
/// </summary>
public class TranslationText : Sunny.UI.BaseConfig<TranslationText>
{
    public string Actions { get; set; } = "Actions";
    public string Category { get; set; } = "Category";
    public string ClearCache { get; set; } = "Clear cache";
    /// <summary>
    /// Carries the same {ToolName} placeholder as SessionNotCompleted.
    /// </summary>
    public string Completed { get; set; } = "{ToolName} completed.";
    public string Continue { get; set; } = "Continue";
    public string Data { get; set; } = "Data";
    public string DuplicateData { get; set; } = "Duplicate data";
    public string ExportToExcel { get; set; } = "Export to Excel";
    public string GetDetail { get; set; } = "Get detail";
    public string IsDebug { get; set; } = "Debug";
    public string IsLoadImages { get; set; } = "Load images";
    public string LimitResults { get; set; } = "Limit results";
    public string Logs { get; set; } = "Logs";
    public string NoResultStop { get; set; } = "No more results, stopped.";
    public string Options { get; set; } = "Options";
    public string OtherOptions { get; set; } = "Other options";
    public string Process { get; set; } = "Process";
    public string ReadyToStart { get; set; } = "Ready to start.";
    public string Results { get; set; } = "Results";
    public string SaveToList { get; set; } = "Save to list";
    public string SelectListBeforeStart { get; set; } = "Select a list before starting.";
    /// <summary>
    /// MountSession replaces {ToolName} here before asking, so the placeholder must keep exactly
    /// that spelling for the Replace call to find it.
    /// </summary>
    public string SessionNotCompleted { get; set; } = "The last {ToolName} session was not completed. Continue it?";
    public string Start { get; set; } = "Start";
    public string Starting { get; set; } = "Starting...";
    public string Stop { get; set; } = "Stop";
    public string StopByUser { get; set; } = "Stopped by the user.";
    public string Successfully { get; set; } = "Successfully";
    public string Test { get; set; } = "Test";
}
