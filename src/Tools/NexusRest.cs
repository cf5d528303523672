namespace Tools
{
    /// <summary>
    /// Messages of the Nexus search, promote and upload steps.
    /// </summary>
    internal static class SystemStrings
    {
        // Status words and joining pieces
        public const string FAILURE_BRACKETS = "[FAILURE]";
        public const string SUCCESS = "SUCCESS";
        public const string WITH_DOT = "' ...";
        public const string DOT = "'.";
        public const string ON_NEXUS = "' on Nexus";
        public const string FOUND = "Found ";
        public const string ARTIFACTS_BRACKETS = " artifact(s)";

        // A Nexus url ending with one of these (lower case) already names the REST service
        // root, so no service path is added to it
        public const string SLASH_F = "service/local/";

        // Versions of an artifact
        public const string STARTING_GET_ARTIFACT_VERSION_FOR_GIVEN_ARTIFACT = "Getting the versions of the artifact '";
        public const string ON_NEXUS_WITH_URL = "' in the Nexus repository '";
        public const string WITH_NEXUS_REPOSITORY_URL = "' on the Nexus url '";
        public const string COULD_NOT_FIND_THE_ARTIFACT = "Could not find the artifact '";
        public const string STARTING_PARSE_ARTIFACTS = "Reading the versions from the search result ...";
        public const string COULD_NOT_PARSE_ARTIFACT = "Could not read the versions of the artifact '";
        public const string FOR_VERSION = "' from the search result";

        // Promote
        public const string PREFIX_STARTING_TO_SEARCH_FOR_PROFILE = "Searching Nexus for the staging profile ...";
        public const string FAILED_TO_UPDATE_PROMOTE = "Failed to read the staging profiles of Nexus: ";
        public const string COULD_NOT_FIND_REPOSITORY_COMMAND = "The finish url of the staging profile was not found on Nexus (404)";
        public const string FOUND_PROFILEID_DEFAULT = "  Profile id           : ";
        public const string FOUND_STAGINGREPOSITORYID = "  Staged repository id : ";
        public const string FOUND_PROFILENAME = "  Profile name         : ";
        public const string STARTING_THE_POST_TO_PROMOTE_STAGING_REPOSITORY = "Promoting the staged repository of the profile '";
        public const string FAILED_TO_PROMOTE_BRACKET = "Failed to promote (";
        public const string FOR_STAGING_VALUE = ") the staged repository of the profile '";

        // Promote request body (JSON): the profile id goes between these two
        public const string PROFILEID = "{\"data\":{\"profileId\":\"";
        public const string PROFILEID_END = "\"}}";

        // Upload
        public const string PREFIX_STARTING_TO_UPLOAD_ARTIFACT = "Checking the upload parameters and the Nexus url ...";
        public const string PING_NEXUS_FAILED_VALUE_FOUND = "'.";
        public const string STARTING_UPLOADING_ARTIFACT = "Uploading the artifact '";
        public const string TO_NEXUS_DOT = "' to the Nexus url '";
        public const string STARTING_UPLOAD_OF_ARTIFACT = "Uploading ...";
        public const string NEXUS_INPUT = "  Nexus url   : ";
        public const string NEXUS_REPOSITORY = "  Repository  : ";
        public const string NEXUS_ARTIFACTID = "  Artifact id : ";
        public const string NEXUS_GROUPID = "  Group id    : ";
        public const string NEXUS_VERSION = "  Version     : ";
        public const string NEXUS_END_BRACKETS = "";
        public const string NEXUS_EXTENSION = "  Extension   : ";
        public const string NEXUS_SOURCEFILENAME = "  Source file : ";

        // Reply of a rejected upload (lower case)
        public const string _400_BASIC_ERROR = "the remote server returned an error: (400) bad request.";
    }

    /// <summary>
    /// Error messages of the Nexus steps.
    /// </summary>
    internal static class ProgramErrors
    {
        public const string NEXUS_URL_EMPTY = "A 'nexusUrl' was not given in the task file";
        public const string EMPTY_NEXUS_URL_STOP = "A 'nexusUrl' was not given in the task file, stopping";
        public const string NO_NEXUS_USERNAME = "A 'userName' for Nexus was not given in the task file";
        public const string NO_NEXUS_PASSWORD = "A 'userPassword' for Nexus was not given in the task file";
        public const string EMPTY_REPOSITORY_NAME_STOP = "A 'repository' was not given in the task file, stopping";
        public const string NEXUS_EMPTY_ARTIFACTID_STOP = "An 'artifactId' and a 'version' must be given in the task file, stopping";
        public const string NEXUS_EMPTY_GROUPID_STOP = "A 'groupId' was not given in the task file, stopping";
        public const string EMPTY_SOURCE_FILE_FOR_ARTIFACT = "A 'sourceFileName' to upload was not given in the task file";
        public const string DESCRIPTION_OR_STAGINGID_REQUIRED = "A 'description' or a 'stagedRepositoryId' must be given in the task file";
        public const string PROFILE_REQUIRED = "A 'profile' must be given in the task file";
        public const string NEXUS_RESPONSE_ERROR = "Nexus gave an empty answer for the staging profiles";
        public const string FAILED_TO_READ_NEXUS_RESPONSE_ERROR = "Failed to read the answer of Nexus: ";
        public const string FAILED_TO_READ_AND_PROCESS_NEXUS_RESPONSE_ERROR = "Failed to process the answer of Nexus: ";
        public const string NO_STAGED_REPOSITORY_FOR_PROFILE = "No staged repository was found in the staging profiles";
        public const string ERROR_PARSING_CONTENT_FROM_NEXUS = "The staging profiles of Nexus could not be read: the profile and staged repository counts differ";
        public const string FAILED_TO_RESOLVE_PROFILE_DESCRIPTION = "No staged repository matches the given 'description'";
        public const string FAILED_TO_RESOLVE_PROFILE_VALUE = "No staged repository matches the given 'stagedRepositoryId'";
        public const string COULD_NOT_CONNECT_TO_NEXUS_ENDPOINT = " Could not connect to the Nexus endpoint '";
        public const string STOP = "', stopping.";
        public const string BAD_REQUEST400_VERIFY_PARAMETER = "Nexus answered (400) Bad Request: verify the parameter '";
    }

    /// <summary>
    /// Nexus 2 REST paths, added to a Nexus url that ends with a slash.
    /// </summary>
    internal static class RestUris
    {
        // Search: GET service/local/lucene/search?a=ARTIFACT[&repositoryId=REPOSITORY]
        public const string Search = "service/local/lucene/search?a=";
        public const string WithRepository = "&repositoryId=";

        // Staging: GET service/local/staging/profiles, POST service/local/staging/profiles/PROFILE/finish
        public const string Service_Local_Staging_Profiles = "service/local/staging/profiles";
        public const string Finish = "/finish";

        // Maven upload: probe GET service/local/artifact/maven, POST service/local/artifact/maven/content
        public const string Service_Local_Artifact_Maven_Content = "service/local/artifact/maven";
        public const string Service_Local_Artifact_Maven_Upload = "/content";

        // NuGet upload: probe GET service/local/artifact/nuget, POST service/local/artifact/nuget/content
        public const string Service_Local_Artifact_Nuget = "service/local/artifact/nuget";
        public const string Service_Local_Nuget_Package_Upload = "/content";
    }

    /// <summary>
    /// Upload form fields, sent as "name=value" pairs separated by commas; the last pair names the
    /// file to send.
    /// </summary>
    internal static class RestPostData
    {
        public const string ArtifactVersionName = "v=";
        public const string ArtifactIdName = ",a=";
        public const string RepositoryName = ",r=";
        public const string GroupIdName = ",g=";
        public const string Filetype = ",p=";
        public const string ClassifierValue = "c=";
        public const string SourceFilename = ",file=";
    }

    /// <summary>
    /// Markers and XPath selections of the Nexus replies.
    /// </summary>
    internal static class RestXml
    {
        // Search reply (search-results): one resourceURI per artifact found
        public const string ResourceUri = "<resourceURI>";
        public const string Version = "/search-results/data/artifact/version";

        // Staging profiles reply: one row per staged repository, selected as text nodes
        public const string ProfileId = "//stagingProfileRepository/profileId/text()";
        public const string ProfileName = "//stagingProfileRepository/profileName/text()";
        public const string StagedRepositoryId = "//stagingProfileRepository/repositoryId/text()";
    }

    /// <summary>
    /// Words and reply markers of the Nexus steps.
    /// </summary>
    internal static class ReservedWord
    {
        // See SystemStrings.SLASH_F
        public const string F = "service/local";

        public const string Classifier = "  Classifier  ";
        public const string Repository = "repository";
        public const string ParameterEnd = "' and try again.";
        public const string _400_BASIC_ERROR = "the remote server returned an error: (400) bad request.";
        public const string _404NOTFOUND = "(404) Not Found";
    }

    /// <summary>
    /// HTTP verbs of the REST calls.
    /// </summary>
    internal static class HttpVerb
    {
        public const string GET = "GET";
        public const string POST = "POST";
    }

    /// <summary>
    /// Content types of the REST calls.
    /// </summary>
    internal static class HttpDataType
    {
        public const string JSON = "application/json";
    }
}
