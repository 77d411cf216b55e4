CREATE TABLE IF NOT EXISTS "CRS_event_log" ("time" timestamp, "userName" text, "module" int, "source" text, "message" text);
CREATE TABLE IF NOT EXISTS "AgreementItem" ("Id" text PRIMARY KEY, "Number" text, "Date" timestamp, "Amount" numeric);
CREATE TABLE IF NOT EXISTS "SapTransaction" ("Id" text PRIMARY KEY, "RequestId" text, "SppCode" text, "Date" timestamp, "Amount" numeric);
CREATE TABLE IF NOT EXISTS "SapContract" ("Id" text PRIMARY KEY, "RequestId" text, "Number" text, "Date" timestamp, "Amount" numeric);
CREATE TABLE IF NOT EXISTS "BwModel" ("Id" text PRIMARY KEY, "RequestId" text, "SppCode" text, "Date" timestamp, "Amount" numeric);
CREATE TABLE IF NOT EXISTS "CRS_sap_spp" (
	"uidSpp" text PRIMARY KEY, "locality" text, "timeCreation" timestamp NOT NULL, "timeEditing" timestamp NOT NULL,
	"uidSmbGtm" text, "WellName" text, "creatorName" text, "editorName" text, "uidSmbLocality" text,
	"DepositName" text, "DzoCode" text, "ClusterName" text, "ManualClusterName" text, "ManualDepositName" text,
	"ManualWellName" text, "ParsedClusterName" text, "ParsedDepositName" text, "ParsedWellName" text, "SppName" text,
	"dn7SubType" int NOT NULL, "dn7Type" int NOT NULL, "manualSmbWell" boolean NOT NULL,
	"maxTransactionDate" timestamp, "minTransactionDate" timestamp, "notCostSpp" boolean NOT NULL,
	"mtoTzrDrilling" int NOT NULL, "mtoTzrOsvoenie" int NOT NULL, "dateExcludeFromNzs" timestamp,
	"designSolution" text, "sapWellType" text, "uSppId" text, "fixedAssetsDate" timestamp,
	"postingAmount" numeric, "postingDate" timestamp, "sapChangeDate" timestamp, "isDeleted" boolean NOT NULL);
