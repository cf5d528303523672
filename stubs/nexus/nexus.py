# Stand-in for a Sonatype Nexus 2 repository manager: an HTTP server on 127.0.0.1 with the REST paths Evteno calls.
"""Repositories are the folders of the data folder. Maven artifacts are kept in the Maven layout
(group/path/artifact/version/artifact-version[-classifier].extension), NuGet packages as
id/version/id.version.nupkg, staging profiles and their staged repositories in staging.json.
Reading content is open to anonymous users; uploads, deletes and staging need the configured
user (Basic authorization), and wrong credentials are refused on every request."""
import argparse, base64, email.parser, email.policy, json, os, re, shutil, threading
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, unquote, urlsplit

LOCK = threading.Lock()


def version_key(version):
    """Orders versions by their numbers: 9.0 before 10.0."""
    return re.sub(r"\d+", lambda m: m.group().zfill(10), version)


def artifacts(repo=None):
    """Every Maven artifact file as a dict of repo, g, a, v, c, e and path."""
    found = []
    for name in sorted(os.listdir(DATA)):
        if not os.path.isdir(os.path.join(DATA, name)) or repo not in (None, name):
            continue
        for folder, _, files in os.walk(os.path.join(DATA, name)):
            parts = os.path.relpath(folder, os.path.join(DATA, name)).split(os.sep)
            for file in files:
                if len(parts) < 3 or not file.startswith(parts[-2] + "-" + parts[-1]):
                    continue
                rest = file[len(parts[-2] + "-" + parts[-1]):]
                classifier, _, extension = rest[1:].partition(".") if rest.startswith("-") else ("", "", rest[1:])
                found.append({"repo": name, "g": ".".join(parts[:-2]), "a": parts[-2], "v": parts[-1],
                              "c": classifier, "e": extension, "path": os.path.join(folder, file)})
    return found


def element(tag, children=(), text=None, **attributes):
    node = ET.Element(tag, attributes)
    node.text = text
    node.extend(children)
    return node


def leaves(**values):
    return [element(k, text=str(v)) for k, v in values.items()]


def load_staging():
    try:
        with open(os.path.join(DATA, "staging.json")) as f:
            return json.load(f)
    except FileNotFoundError:
        return {"profiles": []}


class Nexus(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def reply(self, code, body=b"", ctype="text/plain;charset=utf-8"):
        body = body.encode() if isinstance(body, str) else body
        if isinstance(body, ET.Element):
            body, ctype = ET.tostring(body, encoding="utf-8"), "application/xml;charset=utf-8"
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        if code == 401:
            self.send_header("WWW-Authenticate", 'Basic realm="Sonatype Nexus Repository Manager API"')
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def allowed(self, needs_user):
        """False (after answering 401/403) for wrong credentials, or for none where a user is needed."""
        header = self.headers.get("Authorization", "")
        if header:
            try:
                name, _, password = base64.b64decode(header.split(" ", 1)[1]).decode().partition(":")
            except Exception:
                name = password = None
            if (name, password) != CREDENTIALS:
                self.reply(401, "Unauthorized")
                return False
        elif needs_user:
            self.reply(401, "Unauthorized")
            return False
        return True

    def route(self):
        url = urlsplit(self.path)
        path = re.sub("/+", "/", unquote(url.path))
        if not path.startswith("/nexus"):
            return None, None
        return path[len("/nexus"):] or "/", dict(parse_qsl(url.query))

    def do_HEAD(self):
        self.do_GET()

    def do_GET(self):
        path, query = self.route()
        if path is None:
            return self.reply(404, "Not Found")
        if not self.allowed(path.startswith("/service/local/staging")):
            return
        with LOCK:
            if path == "/" or path in ("/service/local/artifact/maven", "/service/local/artifact/nuget"):
                return self.reply(200, "<html><body>Nexus Repository Manager</body></html>", "text/html;charset=utf-8")
            if path in ("/service/local/lucene/search", "/service/local/data_index"):
                return self.search(path, query)
            if path.startswith("/service/local/staging/profiles"):
                return self.staging_get(path)
            m = re.fullmatch(r"(?:/service/local)?/repositories/([^/]+)/content/(.+?)/?", path)
            if m:
                return self.content(m.group(1), m.group(2).split("/"))
            m = re.fullmatch(r"(?:/content/repositories)?/([^/]+)/(.+)/([^/]+)/maven-metadata\.xml", path)
            if m:
                return self.metadata(*m.groups())
        return self.reply(404, "Not Found")

    def content(self, repo, parts):
        """repositories/REPO/content/GROUP/ARTIFACT/VERSION[/CLASSIFIER]/ARTIFACT.EXT, or ID/VERSION for NuGet."""
        if len(parts) == 2:
            file = os.path.join(DATA, repo, parts[0], parts[1], "%s.%s.nupkg" % tuple(parts))
            return self.send_file(file) if os.path.isfile(file) else self.reply(404, "Not Found")
        if len(parts) not in (4, 5) or not parts[-1].startswith(parts[1] + "."):
            return self.reply(404, "Not Found")
        g, a, v, c = parts[0], parts[1], parts[2], parts[3] if len(parts) == 5 else ""
        e = parts[-1][len(a) + 1:]
        hits = [x for x in artifacts(repo) if (x["g"], x["a"], x["c"], x["e"]) == (g, a, c, e) and v in (x["v"], "LATEST")]
        if not hits:
            return self.reply(404, "Not Found")
        return self.send_file(max(hits, key=lambda x: version_key(x["v"]))["path"])

    def send_file(self, file):
        with open(file, "rb") as f:
            self.reply(200, f.read(), "application/octet-stream")

    def metadata(self, repo, group_path, artifact):
        versions = sorted({x["v"] for x in artifacts(repo) if x["g"] == group_path.replace("/", ".") and x["a"] == artifact}, key=version_key)
        if not versions:
            return self.reply(404, "Not Found")
        return self.reply(200, element("metadata", leaves(groupId=group_path.replace("/", "."), artifactId=artifact) + [
            element("versioning", leaves(latest=versions[-1], release=versions[-1]) + [element("versions", [element("version", text=v) for v in versions])])]))

    def search(self, path, query):
        """lucene/search (search-results, one artifact per version) or data_index (data-index)."""
        seen, hits = set(), []
        for x in artifacts(query.get("repositoryId")):
            key = (x["repo"], x["g"], x["a"], x["v"])
            if key not in seen and all(query.get(k) in (None, x[k]) for k in ("g", "a", "v")):
                seen.add(key)
                hits.append(x)
        if path.endswith("data_index"):
            rows = [element("data", leaves(groupId=x["g"], artifactId=x["a"], version=x["v"], repositoryId=x["repo"]),
                            **{"class": "org.sonatype.nexus.rest.model.NexusNGArtifact"}) for x in hits]
            return self.reply(200, element("data-index", [element("data", rows)]))
        rows = [element("artifact", leaves(resourceURI="http://%s/nexus/service/local/repositories/%s/content/%s/%s/%s/" % (
                    self.headers.get("Host"), x["repo"], x["g"].replace(".", "/"), x["a"], x["v"]),
                    groupId=x["g"], artifactId=x["a"], version=x["v"], repoId=x["repo"])) for x in hits]
        return self.reply(200, element("search-results", leaves(totalCount=len(rows)) + [element("data", rows)]))

    def staging_get(self, path):
        staging = load_staging()
        m = re.fullmatch(r"/service/local/staging/profiles/([^/]+)/finish", path)
        if m:
            known = any(m.group(1) in (p["id"], p["name"]) for p in staging["profiles"])
            return self.reply(405 if known else 404, "Method Not Allowed" if known else "Not Found")
        if path != "/service/local/staging/profiles.json":
            return self.reply(404, "Not Found")
        rows = [element("stagingProfileRepository", leaves(profileId=p["id"], profileName=p["name"], repositoryId=r["id"],
                                                           description=r.get("description", ""), type=r["state"]))
                for p in staging["profiles"] for r in p["repositories"] if r["state"] == "open"]
        return self.reply(200, element("stagingRepositories", [element("data", rows)]))

    def do_POST(self):
        # The body is read before any answer, so a refused request leaves no bytes on the connection.
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        path, _ = self.route()
        if path is None:
            return self.reply(404, "Not Found")
        if not self.allowed(True):
            return
        with LOCK:
            if path in ("/service/local/artifact/maven/content", "/service/local/artifact/nuget/content"):
                return self.upload(path, body)
            m = re.fullmatch(r"/service/local/staging/profiles/([^/]+)/finish", path)
            if m:
                return self.finish(m.group(1), body)
        return self.reply(404, "Not Found")

    def upload(self, path, body):
        message = email.parser.BytesParser(policy=email.policy.HTTP).parsebytes(
            b"Content-Type: " + self.headers.get("Content-Type", "").encode() + b"\r\n\r\n" + body)
        fields, content = {}, None
        for part in message.iter_parts() if message.is_multipart() else []:
            if part.get_filename() is not None:
                content = part.get_payload(decode=True)
            else:
                fields[part.get_param("name", header="content-disposition")] = part.get_payload(decode=True).decode()
        needed = ("r", "g", "a", "v", "p") if path.endswith("maven/content") else ("r", "a", "v")
        missing = [k for k in needed if not fields.get(k)] + ([] if content is not None else ["file"])
        if missing:
            return self.reply(400, "Missing upload field(s): " + ", ".join(missing))
        if not os.path.isdir(os.path.join(DATA, fields["r"])) or "/" in fields["r"]:
            return self.reply(400, "Repository with ID='%s' not found" % fields["r"])
        if path.endswith("maven/content"):
            folder = os.path.join(DATA, fields["r"], *fields["g"].split("."), fields["a"], fields["v"])
            name = "%s-%s%s.%s" % (fields["a"], fields["v"], "-" + fields["c"] if fields.get("c") else "", fields["p"])
        else:
            folder = os.path.join(DATA, fields["r"], fields["a"], fields["v"])
            name = "%s.%s.nupkg" % (fields["a"], fields["v"])
        os.makedirs(folder, exist_ok=True)
        with open(os.path.join(folder, name), "wb") as f:
            f.write(content)
        return self.reply(201, json.dumps({"groupId": fields.get("g", ""), "artifactId": fields["a"], "version": fields["v"]}), "application/json")

    def finish(self, profile_name, body):
        """Closes the open staged repositories of the profile (only the named one when the data names it)."""
        staging = load_staging()
        profile = next((p for p in staging["profiles"] if profile_name in (p["id"], p["name"])), None)
        if profile is None:
            return self.reply(404, "Not Found")
        try:
            data = json.loads(body)["data"]
        except (ValueError, KeyError, TypeError):
            return self.reply(400, "The request body is not {\"data\": {...}}")
        if data.get("profileId") not in (None, profile["id"]):
            return self.reply(400, "profileId '%s' is not the id of the profile '%s'" % (data.get("profileId"), profile["name"]))
        closed = [r for r in profile["repositories"] if r["state"] == "open" and data.get("stagedRepositoryId") in (None, r["id"])]
        if not closed:
            return self.reply(400, "No open staged repository in the profile '%s'" % profile["name"])
        for repository in closed:
            repository["state"] = "closed"
        with open(os.path.join(DATA, "staging.json"), "w") as f:
            json.dump(staging, f, indent=1)
        return self.reply(201)

    def do_DELETE(self):
        """content/repositories/REPO/PATH/ removes that folder: a group, an artifact or a version."""
        path, _ = self.route()
        m = re.fullmatch(r"/content/repositories/([^/]+)/(.+?)/?", path or "")
        if not m:
            return self.reply(404, "Not Found")
        if not self.allowed(True):
            return
        folder = os.path.normpath(os.path.join(DATA, m.group(1), m.group(2)))
        with LOCK:
            if not folder.startswith(os.path.join(DATA, m.group(1)) + os.sep) or not os.path.exists(folder):
                return self.reply(404, "Could not resolve artifact at '%s'" % m.group(2))
            shutil.rmtree(folder) if os.path.isdir(folder) else os.remove(folder)
        return self.reply(204)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8091)
    parser.add_argument("--data", required=True)
    parser.add_argument("--user", required=True)
    parser.add_argument("--password", required=True)
    options = parser.parse_args()
    DATA, CREDENTIALS = os.path.abspath(options.data), (options.user, options.password)
    ThreadingHTTPServer(("127.0.0.1", options.port), Nexus).serve_forever()
