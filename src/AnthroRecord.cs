/// <summary>
/// A single anthropometric measurement for a player at a specific date.
/// Stored separately from Player so multiple records can accumulate over time.
/// </summary>
public class AnthroRecord
{
    public Guid Id { get; set; } = Guid.NewGuid();
    /// <summary>
    /// Ties the record to its player by Id, so one player can hold many records, each with its own
    /// Date, which defaults to today.
    /// </summary>
    public Guid PlayerId { get; set; }
    public DateTime Date { get; set; } = DateTime.Today;
    public double HeightCm { get; set; }
    public double WeightKg { get; set; }
    public string Notes { get; set; } = string.Empty;
}
