# Stand-in for a Jenkins server: an HTTP server on 127.0.0.1 with the REST endpoints Evteno calls.
"""Keeps jobs (config.xml), views and builds in memory. A build runs the job's shell steps with
bash, its parameters in the environment, and keeps the console text and the result. Reading is
open to anonymous users; changing needs the configured user (Basic authorization), and wrong
credentials are refused on every request."""
import argparse, base64, os, re, subprocess, tempfile, threading, time
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, quote, urlsplit

LOCK = threading.Lock()
JOBS = {}   # name -> {"config": str, "disabled": bool, "builds": [build], "next": int}
VIEWS = {}  # name -> [job names]


def xml_of(tag, value):
    """Element for a value: dicts become children, lists repeat the tag."""
    node = ET.Element(tag)
    if isinstance(value, dict):
        for key, item in value.items():
            for one in item if isinstance(item, list) else [item]:
                if one is not None:
                    node.append(xml_of(key, one))
    elif isinstance(value, bool):
        node.text = str(value).lower()
    else:
        node.text = str(value)
    return node


def parameter_definitions(config):
    """(name, default) of each parameter the job's config.xml defines."""
    try:
        root = ET.fromstring(config)
    except ET.ParseError:
        return []
    found = []
    for definitions in root.iter("parameterDefinitions"):
        for definition in definitions:
            default = definition.findtext("defaultValue")
            if default is None:
                default = next((s.text or "" for s in definition.iter("string")), "")
            found.append((definition.findtext("name") or "", default))
    return found


def run_build(job, build):
    """Runs the shell steps of the job's config.xml and records the log and result."""
    try:
        commands = [c.text or "" for c in ET.fromstring(job["config"]).iter("command")]
    except ET.ParseError:
        commands = []
    env = dict(os.environ, BUILD_NUMBER=str(build["number"]), JOB_NAME=build["job"])
    env.update(build["parameters"])
    log, result = "Started by user " + build["user"] + "\n", "SUCCESS"
    with tempfile.TemporaryDirectory() as workspace:
        for command in commands:
            done = subprocess.run(["bash", "-c", command], cwd=workspace, env=env, capture_output=True, text=True)
            log += "+ " + command + "\n" + done.stdout + done.stderr
            if done.returncode != 0:
                result = "FAILURE"
                break
    with LOCK:
        build.update(log=log + "Finished: " + result + "\n", result=result, building=False,
                     duration=int(time.time() * 1000) - build["timestamp"])


class Jenkins(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"

    def reply(self, code, body=b"", ctype="text/plain;charset=utf-8", headers=None):
        body = body.encode() if isinstance(body, str) else body
        self.send_response(code)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        for name, value in (headers or {}).items():
            self.send_header(name, value)
        self.end_headers()
        if self.command != "HEAD":
            self.wfile.write(body)

    def user(self):
        """The authenticated user, "anonymous", or None for wrong credentials."""
        header = self.headers.get("Authorization", "")
        if not header:
            return "anonymous"
        try:
            name, _, password = base64.b64decode(header.split(" ", 1)[1]).decode().partition(":")
        except Exception:
            return None
        return name if (name, password) == CREDENTIALS else None

    def base(self):
        return "http://%s/" % self.headers.get("Host", "127.0.0.1")

    def job_url(self, name):
        return self.base() + "job/" + quote(name) + "/"

    def color(self, job):
        if job["disabled"]:
            return "disabled"
        if not job["builds"]:
            return "notbuilt"
        last = job["builds"][-1]
        done = next((b for b in reversed(job["builds"]) if not b["building"]), None)
        color = "notbuilt" if done is None else ("blue" if done["result"] == "SUCCESS" else "red")
        return color + "_anime" if last["building"] else color

    def build_data(self, build):
        return {"action": [{"parameter": [{"name": k, "value": v} for k, v in build["parameters"].items()]},
                           {"cause": {"shortDescription": "Started by user " + build["user"], "userId": build["user"], "userName": build["user"]}}],
                "building": build["building"], "description": "", "displayName": "#%d" % build["number"],
                "duration": build["duration"], "fullDisplayName": "%s #%d" % (build["job"], build["number"]),
                "id": str(build["number"]), "number": build["number"], "result": build["result"],
                "timestamp": build["timestamp"], "url": self.job_url(build["job"]) + "%d/" % build["number"], "builtOn": ""}

    def job_data(self, name, job):
        def link(builds):
            return {"number": builds[-1]["number"], "url": self.job_url(name) + "%d/" % builds[-1]["number"]} if builds else None
        builds, done = job["builds"], [b for b in job["builds"] if not b["building"]]
        definitions = parameter_definitions(job["config"])
        data = {"name": name, "url": self.job_url(name), "color": self.color(job), "buildable": not job["disabled"],
                "disabled": job["disabled"], "inQueue": False, "nextBuildNumber": job["next"],
                "build": [{"number": b["number"], "url": self.job_url(name) + "%d/" % b["number"]} for b in reversed(builds)],
                "lastBuild": link(builds), "lastCompletedBuild": link(done),
                "lastSuccessfulBuild": link([b for b in done if b["result"] == "SUCCESS"]),
                "lastFailedBuild": link([b for b in done if b["result"] == "FAILURE"]),
                "lastUnsuccessfulBuild": link([b for b in done if b["result"] != "SUCCESS"])}
        if definitions:
            data["action"] = {"parameterDefinition": [{"defaultParameterValue": {"name": n, "value": d}, "name": n} for n, d in definitions]}
        return data

    def api(self, kind, data):
        return self.reply(200, ET.tostring(xml_of(kind, data), encoding="unicode"), "application/xml;charset=utf-8")

    def find_build(self, job, which):
        builds, done = job["builds"], [b for b in job["builds"] if not b["building"]]
        named = {"lastBuild": builds, "lastCompletedBuild": done,
                 "lastSuccessfulBuild": [b for b in done if b["result"] == "SUCCESS"],
                 "lastFailedBuild": [b for b in done if b["result"] == "FAILURE"]}
        if which in named:
            return named[which][-1] if named[which] else None
        return next((b for b in builds if str(b["number"]) == which), None)

    def do_HEAD(self):
        self.do_GET()

    def do_GET(self):
        if self.user() is None:
            return self.reply(401, "Invalid password/token for user", headers={"WWW-Authenticate": 'Basic realm="Jenkins"'})
        path = re.sub("/+", "/", urlsplit(self.path).path)
        with LOCK:
            if path in ("/", "/api/xml"):
                data = {"mode": "NORMAL", "nodeName": "", "url": self.base(),
                        "job": [{"name": n, "url": self.job_url(n), "color": self.color(j)} for n, j in sorted(JOBS.items())]}
                if path == "/":
                    return self.reply(200, "<html><body>Jenkins: %d job(s)</body></html>" % len(JOBS), "text/html;charset=utf-8")
                return self.api("hudson", data)
            m = re.fullmatch(r"/view/([^/]+)/api/xml", path)
            if m:
                if m.group(1) not in VIEWS:
                    return self.reply(404, "No such view")
                jobs = [{"name": n, "url": self.job_url(n), "color": self.color(JOBS[n])} for n in VIEWS[m.group(1)] if n in JOBS]
                return self.api("listView", {"job": jobs, "name": m.group(1)})
            m = re.fullmatch(r"/job/([^/]+)(/.*)?", path)
            job = JOBS.get(m.group(1)) if m else None
            if job is None:
                return self.reply(404, "Not Found")
            name, tail = m.group(1), m.group(2) or "/"
            if tail == "/":
                return self.reply(200, "<html><body>Project %s</body></html>" % name, "text/html;charset=utf-8")
            if tail == "/config.xml":
                return self.reply(200, job["config"], "application/xml;charset=utf-8")
            if tail == "/api/xml":
                return self.api("freeStyleProject", self.job_data(name, job))
            m = re.fullmatch(r"/([^/]+)(/api/xml|/consoleText|/nextBuildNumber)", tail)
            build = self.find_build(job, m.group(1)) if m else None
            if build is None:
                return self.reply(404, "Not Found")
            if m.group(2) == "/consoleText":
                return self.reply(200, build["log"])
            if m.group(2) == "/nextBuildNumber":
                return self.reply(200, str(build["number"] + 1))
            return self.api("freeStyleBuild", self.build_data(build))

    def do_POST(self):
        # The body is read before any answer, so a refused request leaves no bytes on the connection.
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8", "replace")
        user = self.user()
        if user is None:
            return self.reply(401, "Invalid password/token for user", headers={"WWW-Authenticate": 'Basic realm="Jenkins"'})
        if user == "anonymous":
            return self.reply(403, "Authentication required")
        url = urlsplit(self.path)
        query = dict(parse_qsl(url.query))
        path = re.sub("/+", "/", url.path)
        with LOCK:
            if path in ("/createItem", "/createView"):
                name = query.get("name", "")
                if not name:
                    return self.reply(400, "Query parameter 'name' is required")
                if path == "/createView":
                    VIEWS[name] = [s.text for s in ET.fromstring(body).iter("string")]
                    return self.reply(200)
                if name in JOBS:
                    return self.reply(400, "A job already exists with the name '%s'" % name)
                if query.get("mode") == "copy":
                    if query.get("from") not in JOBS:
                        return self.reply(400, "No such job: %s" % query.get("from"))
                    body = JOBS[query["from"]]["config"]
                try:
                    ET.fromstring(body)
                except ET.ParseError as error:
                    return self.reply(500, "Failed to parse the job configuration: %s" % error)
                JOBS[name] = {"config": body, "disabled": "<disabled>true</disabled>" in body, "builds": [], "next": 1}
                return self.reply(200)
            m = re.fullmatch(r"/job/([^/]+)/(config\.xml|build|buildWithParameters|delete|disable)", path)
            job = JOBS.get(m.group(1)) if m else None
            if job is None:
                return self.reply(404, "Not Found")
            name, action = m.groups()
            if action == "config.xml":
                try:
                    ET.fromstring(body)
                except ET.ParseError as error:
                    return self.reply(500, "Failed to parse the job configuration: %s" % error)
                job["config"] = body
                return self.reply(200)
            if action == "delete":
                del JOBS[name]
                return self.reply(302, headers={"Location": self.base()})
            if action == "disable":
                job["disabled"] = True
                return self.reply(302, headers={"Location": self.job_url(name)})
            if job["disabled"]:
                return self.reply(409, "Job %s is disabled" % name)
            definitions = parameter_definitions(job["config"])
            if action == "buildWithParameters" and not definitions:
                return self.reply(400, "%s is not parameterized" % name)
            given = dict(query, **dict(parse_qsl(body)))
            build = {"job": name, "number": job["next"], "parameters": {n: given.get(n, d) for n, d in definitions},
                     "user": user, "building": True, "result": None, "duration": 0, "log": "",
                     "timestamp": int(time.time() * 1000)}
            job["next"] += 1
            job["builds"].append(build)
        threading.Thread(target=run_build, args=(job, build), daemon=True).start()
        return self.reply(201, headers={"Location": self.base() + "queue/item/%d/" % build["number"]})

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8090)
    parser.add_argument("--user", required=True)
    parser.add_argument("--password", required=True)
    options = parser.parse_args()
    CREDENTIALS = (options.user, options.password)
    ThreadingHTTPServer(("127.0.0.1", options.port), Jenkins).serve_forever()
