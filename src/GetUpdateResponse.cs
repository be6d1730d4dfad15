/*
 * Plain data shapes for update checks: a version with per-package checksum entries, a single
 * package entry, a download link, and an error code with message.
 */
using UnityEngine;
using JsonFx.Json;

public sealed class GetUpdateRequest
{
	public int id;
	public string name;
	public string version;
	public int package_id;
    public string zipChecksum;
    public string fileChecksum;
}

public sealed class CheckForUpdatesRequest
{
    public string version;
    public PackagesRequest[] packages;
}
public sealed class PackagesRequest
{
    public int id;
    public string name;
    public int package_id;
    public string zipChecksum;
    public string fileChecksum;
}

public sealed class GetDownloadLinkRequest
{
    public string link;
}


public sealed class ErrorResponse
{
    public int code;
    public string message;
}
