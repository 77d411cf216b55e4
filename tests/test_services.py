"""Tests of the jobs against the services that "./run test" starts."""
import base64, json, os, socket, subprocess, sys, time, traceback, urllib.request

T = "t%d-" % time.time()
SAP = "sap:<sap-password>"
PERIOD = "<timeFrom>2026-01-01T00:00:00</timeFrom><timeTo>2026-02-01T00:00:00</timeTo>"
results, tests = [], []


def call(service, op, name, rows, auth=SAP, ns="crs.model.Integration.Sap", tag="items", tail=PERIOD):
	body = "".join("<a:%s>%s</a:%s>" % (name, "".join("<a:%s>%s</a:%s>" % (k, v, k) for k, v in sorted(r.items())), name) for r in rows)
	xml = ('<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/"><s:Body><%s xmlns="http://tempuri.org/" xmlns:a='
		'"http://schemas.datacontract.org/2004/07/%s"><%s>%s</%s>%s</%s></s:Body></s:Envelope>') % (op, ns, tag, body, tag, tail, op)
	headers = {"Content-Type": "text/xml; charset=utf-8", "SOAPAction": '"http://tempuri.org/I%s/%s"' % (service, op)}
	if auth:
		headers["Authorization"] = "Basic " + base64.b64encode(auth.encode()).decode()
	request = urllib.request.Request("http://127.0.0.1:8085/%s.asmx" % service, xml.encode(), headers)
	return urllib.request.urlopen(request, timeout=120).read().decode()


def refused(*args, **kw):
	try:
		call(*args, **kw)
	except urllib.error.HTTPError as e:
		return e.code == 500 and "Fault>" in e.read().decode()


def row(key, request="R1", **fields):
	return dict(fields, Id=T + key, RequestId=T + request)


def stored(table, columns='"Id"', key='"Id"'):
	return [line.replace(T, "") for line in sql('select %s from "%s" where %s like :\'t\' order by 1' % (columns, table, key))]


def sql(query):
	return subprocess.run(["psql", "-h", "127.0.0.1", "-U", "crs", "-tA", "-v", "t=" + T + "%", "crs"], input=query,
		env=dict(os.environ, PGPASSWORD="crs"), capture_output=True, text=True, check=True).stdout.splitlines()


def statuses(service):
	lines = [json.loads(line) for line in open(os.environ["SAP_PI_LOG"])]
	return [(s["RequestID"][len(T):], s["Status"], s.get("Text")) for s in lines if s["service"] == service and s["RequestID"].startswith(T)]


def wait_ready():
	for _ in range(120):
		try:
			return urllib.request.urlopen("http://127.0.0.1:8085/SapService.asmx?wsdl", timeout=60)
		except OSError:
			time.sleep(1)


def test(fn):
	tests.append(fn)
	try:
		fn()
		results.append(fn.__name__)
	except Exception:
		print("FAIL", fn.__name__, traceback.format_exc())


wait_ready()


@test
def agreements_are_stored_and_logged():
	events = 'select count(*) from "CRS_event_log" where message like \'%Lotus, 2%\''
	before = int(sql(events)[0])
	call("AgreementService", "SetData", "AgreementItem", [dict(Id=T + "A1", Number="N1", Amount=5), dict(Id=T + "A2")], "lotus:<lotus-password>", "crs.model.Integration.Lotus")
	assert stored("AgreementItem", '"Id", "Number", "Amount"') == ["A1|N1|5", "A2||"]
	assert sql(events) == [str(before + 1)]


@test
def transactions_are_stored_and_reported():
	call("SapService", "SetTransactionData", "SapTransaction", [row("T1", SppCode="S"), row("T2", SppCode="S"), row("T3", "R2")])
	assert stored("SapTransaction", '"Id", "SppCode"') == ["T1|S", "T2|S", "T3|"]
	assert statuses("TransactionsStatus_Out") == [("R1", "Проведено", None), ("R2", "Проведено", None)]


@test
def contracts_are_stored_and_reported():
	call("SapService", "SetContractData", "SapContract", [row("C1"), row("C2", "R2")])
	assert stored("SapContract") == ["C1", "C2"]
	assert statuses("ContractsStatus_Out") == [("R1", "Проведено", None), ("R2", "Проведено", None)]


@test
def draws_are_stored_and_reported():
	call("BwService", "DrawDataUpload", "BwModel", [row("B1"), row("B2")], tail="")
	assert stored("BwModel") == ["B1", "B2"]
	assert statuses("DrawStatus_Out") == [("R1", "OK", "Начисления_не_проверены")]


@test
def spp_rows_are_merged_and_deleted_ones_flagged():
	spp = lambda *rows: call("SapService", "SetSppData", "SapSppInfo", rows, None, "crslotus", "data", "")
	spp(dict(SppCode=T + "S1", SppFrozenCode="F1"), dict(SppCode=T + "S2"))
	result = spp(dict(SppCode=T + "S1", SppFrozenCode="F2"), dict(SppCode=T + "S3"), dict(SppCode=T + "S2", IsDeleted="true"))
	assert "<SetSppDataResult>3</SetSppDataResult>" in result
	assert stored("CRS_sap_spp", '"uidSpp", "uSppId", "isDeleted"', '"uidSpp"') == ["S1|F2|f", "S2||t", "S3||f"]


@test
def credentials_are_checked_and_the_user_name_case_ignored():
	for auth in (None, "sap:wrong"):
		for service, op, name, kw in (("SapService", "SetContractData", "SapContract", {}), ("SapService", "SetTransactionData", "SapTransaction", {}),
				("BwService", "DrawDataUpload", "BwModel", dict(tail="")), ("AgreementService", "SetData", "AgreementItem", dict(ns="crs.model.Integration.Lotus"))):
			assert refused(service, op, name, [dict(Id=T + "X")], auth, **kw)
	call("SapService", "SetContractData", "SapContract", [row("X3", "X3")], "SAP:<sap-password>")
	assert stored("SapContract") == ["C1", "C2", "X3"]
	assert statuses("ContractsStatus_Out")[2:] == [("X3", "Проведено", None)]


@test
def a_second_upload_updates_rather_than_doubles():
	call("SapService", "SetTransactionData", "SapTransaction", [row("T1", SppCode="S2")])
	assert stored("SapTransaction", '"Id", "SppCode"') == ["T1|S2", "T2|S", "T3|"]


@test
def the_test_server_dumps_contracts_and_takes_only_the_test_password():
	config = open("src/Web.config").read()
	app = os.environ["APP_SERVER"].split()
	while subprocess.run(["pkill", "-f", app[2]]).returncode == 0:
		time.sleep(1)
	try:
		open("src/Web.config", "w").write(config.replace('"MidanoTestServer" value=""', '"MidanoTestServer" value="%s"' % socket.gethostname()))
		server = subprocess.Popen(app, stdout=subprocess.DEVNULL, stderr=subprocess.DEVNULL)
		wait_ready()
		call("SapService", "SetContractData", "SapContract", [row("Y1", "Y1")], "sap:<test-password>")
		assert refused("SapService", "SetContractData", "SapContract", [row("Y2", "Y2")], SAP)
		assert T + "Y1" in open("/tmp/SapContract.xml", encoding="utf-8-sig").read()
		assert stored("SapContract") == ["C1", "C2", "X3"]
		assert statuses("ContractsStatus_Out")[3:] == [("Y1", "Проведено", None)]
	finally:
		server.terminate()
		open("src/Web.config", "w").write(config)


print("%d passed, %d failed" % (len(results), len(tests) - len(results)))
sys.exit(len(tests) - len(results))
