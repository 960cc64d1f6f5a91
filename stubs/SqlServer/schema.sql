-- Stand-in for SQL Server used for development/tests: the td45 tables that the
-- program's statements touch, created in PostgreSQL (which the stand-in hands
-- every statement to). Names are written in lower case because the stand-in
-- lower-cases T-SQL identifiers (T-SQL is case-insensitive); SQL Server
-- datetime is timestamp, bit flags used with "= 0" are int.

CREATE TABLE IF NOT EXISTS tblsenior (
    seniorid int PRIMARY KEY, nachname text, vorname text,
    seniorennummer text, seniorennummer1 text);

CREATE TABLE IF NOT EXISTS tblsenior1 (
    seniorid int PRIMARY KEY, versicherung1 text, vnummer1 text, versicherung2 text, vnummer2 text,
    geburtsdatum timestamp, geschlecht text, geburtsort text, vorherort text,
    staatsangehörigkeit text, letzteänderung timestamp);

CREATE TABLE IF NOT EXISTS tblsenior2 (
    seniorid int, ctlname text, werttext text,
    vondatum timestamp, bisdatum timestamp, eintragam timestamp);

CREATE TABLE IF NOT EXISTS tblseniorbesa5 (
    seniorid int PRIMARY KEY, residentid text,
    residentsuccessdate timestamp, ressourcesuccessdate timestamp,
    caredatasuccessdate timestamp, suspendpatientimportdate timestamp);

CREATE TABLE IF NOT EXISTS tbllog2 (
    logdate timestamp, tablename text, colname text, id int);

CREATE TABLE IF NOT EXISTS tblland (land text, bezeichnung text);

CREATE TABLE IF NOT EXISTS tblzimmer (zimmer text PRIMARY KEY, station text, imaginaer int NOT NULL DEFAULT 0);

CREATE TABLE IF NOT EXISTS tblseniorbelegung (
    seniorid int, nummer int, zimmer text, status int,
    vondatum timestamp, bisdatum timestamp, aufnahmeart text, grundentlassung text,
    letzteänderung timestamp);

CREATE TABLE IF NOT EXISTS tblbezugspersonen (
    bpersonid int PRIMARY KEY, nachname text, vorname text, anrede text, anschrift text,
    postleitzahl text, ort text, land text, notizen text, letzteänderung timestamp);

CREATE TABLE IF NOT EXISTS tblseniorbezugspersonen (
    seniorid int, bpersonid int, beziehung text, letzteänderung timestamp);

CREATE TABLE IF NOT EXISTS tblbezugspersonkontakt (
    bpersonid int, bezeichnung text, kontakt text, letzteänderung timestamp);

CREATE TABLE IF NOT EXISTS tbldiagnose (
    diagnoseid serial PRIMARY KEY, seniorid int, status int, atl int,
    stichwort text, beschreibung text, ziel text, pflegerid int);

CREATE TABLE IF NOT EXISTS tblmaßnahme (maßnahmeid int PRIMARY KEY, stichwort text);

CREATE TABLE IF NOT EXISTS tblseniorbesaleistung (
    seniorid int, besaleistungid text, maßnahmeid int, anzahl float, bemerkung text);

-- Caregivers and their database logins; dbo.tdGetCurPflegerID() finds the
-- caregiver of the connected login (current_user).
CREATE TABLE IF NOT EXISTS tblpfleger (pflegerid serial PRIMARY KEY, login text UNIQUE NOT NULL);

CREATE SCHEMA IF NOT EXISTS dbo;
CREATE OR REPLACE FUNCTION dbo.tdgetcurpflegerid() RETURNS int LANGUAGE sql STABLE
    AS $$ SELECT pflegerid FROM public.tblpfleger WHERE login = current_user $$;
