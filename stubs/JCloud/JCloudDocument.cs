// Stands in for the iCloud document plug-in: the cloud is unavailable, so every operation finishes at once with CloudUnavailable.
public enum JCloudDocumentError
{
	CloudUnavailable,
}

public class JCloudDocumentOperation
{
	public bool finished = true;
	public JCloudDocumentError? error = JCloudDocumentError.CloudUnavailable;
	public object result;
}

public class JCloudDocumentVersionMetadata
{
	public string uniqueIdentifier;
}

public class JCloudDocumentVersions
{
	public JCloudDocumentVersionMetadata[] versionsMetadata = new JCloudDocumentVersionMetadata[0];
}

public class JCloudDocumentExternalChange
{
}

public static class JCloudDocument
{
	public static bool PollCloudDocumentAvailability() => false;
	/// <summary>
	/// Path and bytes are ignored: nothing is written, and the returned operation already carries
	/// CloudUnavailable.
	/// </summary>
	public static JCloudDocumentOperation FileWriteAllBytes(string path, byte[] bytes) => new JCloudDocumentOperation();
	public static JCloudDocumentOperation FileHasConflictVersions(string path) => new JCloudDocumentOperation();
	public static JCloudDocumentOperation FileFetchAllVersions(string path) => new JCloudDocumentOperation();
	public static JCloudDocumentOperation FileReadVersionBytes(string path, string uniqueIdentifier) => new JCloudDocumentOperation();
	public static JCloudDocumentOperation FileReadAllBytes(string path) => new JCloudDocumentOperation();
}
