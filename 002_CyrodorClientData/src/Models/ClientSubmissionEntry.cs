/*
 * Extends the shared submission entry with client-side lists of job and material entries, each
 * kept in a plain field that its setter can replace outright.
 */
using Cyrodor.Domain.Dtos;

namespace Cyrodor.Client.Data.Models;

public record ClientSubmissionEntry : SubmissionEntry
{
    List<ClientJobEntry> jobEntries;
    public List<ClientJobEntry> JobEntries
    {
        get => jobEntries;
        set => jobEntries = value;
    }
    List<ClientMaterialEntry> materialEntries;
    public List<ClientMaterialEntry> MaterialEntries
    {
        get => materialEntries;
        set => materialEntries = value;
    }

	/// <summary>
	/// Both lists start empty so callers can add entries straight away; a setter can still swap in
	/// another list, including null.
	/// </summary>
	public ClientSubmissionEntry()
	{
        jobEntries = new();
        materialEntries = new();
	}
}
