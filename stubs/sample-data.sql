-- Sample practice database for the stand-ins (see README): the practice tables under their bare
-- names, and the engine's free tables under "@DATA@NAME", as the admin's "Create tables" makes
-- them, with one enabled location. The start script replaces @DATA@ with the DataDirectory.
CREATE TABLE LOCATION (LOCATIONUNIQUE int PRIMARY KEY, LOCATION varchar(10), NAME varchar(50), ADDRESS varchar(60), CITY varchar(30), STATE varchar(2), ZIP varchar(10));
INSERT INTO LOCATION VALUES (1, '01', 'Main Street Eye Care', '100 Main St', 'Springfield', 'IL', '62701');
INSERT INTO LOCATION VALUES (2, '02', 'Oak Park Vision', '200 Oak Ave, Suite 3', 'Oak Park', 'IL', '60302');

CREATE TABLE DOCTOR (PROVUNIQUE int PRIMARY KEY, ID varchar(10), SALUTE varchar(10), FIRST varchar(30), MIDDLE varchar(30), LAST varchar(30));
INSERT INTO DOCTOR VALUES (1, 'JSMITH', 'Dr.', 'John', 'A', 'Smith');
INSERT INTO DOCTOR VALUES (2, 'MJONES', 'Dr.', 'Mary', '', 'Jones');

CREATE TABLE BILL (BILLUNIQUE int PRIMARY KEY, NAME varchar(60));
INSERT INTO BILL VALUES (1, 'Lee, Ann');
INSERT INTO BILL VALUES (2, 'Ray, Bob');

CREATE TABLE PATIENT (PATUNIQUE int PRIMARY KEY, BILLUNIQUE int, FIRST varchar(30), MIDDLE varchar(30), LAST varchar(30), SEX varchar(1), BIRTHDATE varchar(10), EMAIL varchar(60), HPHONE varchar(20), CELL varchar(20), ADDRESS varchar(60), CITY varchar(30), STATE varchar(2), ZIP varchar(10), DOCTOR varchar(10));
INSERT INTO PATIENT VALUES (1, 1, 'Ann', 'B', 'Lee', 'F', '1980-05-01', 'ann.lee@example.com', '(217) 555-0101', '217-555-0102', '12 Elm St', 'Springfield', 'IL', '62701', 'JSMITH');
INSERT INTO PATIENT VALUES (2, 2, 'Bob', '', 'Ray', 'M', '1975-02-03', 'bob.ray@example.com', '217.555.0201', '', '34 Pine Rd', 'Springfield', 'IL', '62702', 'MJONES');

CREATE TABLE EXAM (EXAMUNIQUE int PRIMARY KEY, PATUNIQUE int, DATE varchar(10), DOCTOR varchar(10));
INSERT INTO EXAM VALUES (1, 1, '2026-12-01', 'JSMITH');

-- 101: a valid order, a toric lens for the right eye and a spherical one for the left, shipped to
-- the patient. 102: a base curve the lab does not offer, shipped to the location.
CREATE TABLE LENS_RX (LENSUNIQUE int PRIMARY KEY, JOBUNIQUE int, PATUNIQUE int, EXAMUNIQUE int, ADD_LOC varchar(10), SHIPTOPAT bit, DATE varchar(10), LAB varchar(10), LABSENT varchar(10), LABORDER varchar(20), NOTE text, DOCTOR varchar(10),
  R_BOXES int, R_NAME varchar(40), R_BC real, R_DIA real, R_POWER real, R_CYL real, R_AXIS int, R_ADD varchar(10), R_ADDDESC varchar(20), R_COLOR varchar(20),
  L_BOXES int, L_NAME varchar(40), L_BC real, L_DIA real, L_POWER real, L_CYL real, L_AXIS int, L_ADD varchar(10), L_ADDDESC varchar(20), L_COLOR varchar(20));
INSERT INTO LENS_RX VALUES (101, 5001, 1, 1, '01', 1, '2026-12-01', 'SELLAZA', '2026-12-14', NULL, 'Please rush', '',
  2, 'AcuToric', 8.6, 14.5, -2.25, -1.25, 180, '', '', '',
  2, 'DailySphere', 8.5, 14.2, -3.00, NULL, NULL, '', '', '');
INSERT INTO LENS_RX VALUES (102, 5002, 2, NULL, '01', 0, '2026-12-02', 'SELLAZA', '2026-12-14', NULL, '', 'JSMITH',
  1, 'DailySphere', 9.9, 14.2, -1.50, NULL, NULL, '', '', '',
  0, NULL, NULL, NULL, NULL, NULL, NULL, '', '', '');

CREATE TABLE "@DATA@LENS_RX_STATE" (Id INTEGER PRIMARY KEY AUTOINCREMENT, LENSUNIQUE int, ProcessingState int, LastResult text, DateCreated varchar(10), TimeCreated varchar(8));
CREATE TABLE "@DATA@LOCATION_STATE" (Id INTEGER PRIMARY KEY AUTOINCREMENT, LOCATIONUNIQUE int, EnableOrderProcessing bit);
INSERT INTO "@DATA@LOCATION_STATE" (LOCATIONUNIQUE, EnableOrderProcessing) VALUES (1, 1);
CREATE TABLE "@DATA@Users" (Id INTEGER PRIMARY KEY AUTOINCREMENT, UserName varchar(50), UserPassword varchar(50), RoleID int, IsActive bit);
INSERT INTO "@DATA@Users" (UserName, UserPassword, RoleID, IsActive) VALUES ('SuperAdmin', '1234', 1, 1);
CREATE TABLE "@DATA@UserRoles" (Id INTEGER PRIMARY KEY AUTOINCREMENT, RoleName varchar(50));
INSERT INTO "@DATA@UserRoles" (RoleName) VALUES ('Admin');
INSERT INTO "@DATA@UserRoles" (RoleName) VALUES ('User');
CREATE TABLE "@DATA@UserLocations" (Id INTEGER PRIMARY KEY AUTOINCREMENT, UserId int, LocationId int, IsActive bit);
CREATE TABLE "@DATA@Queries" (Id INTEGER PRIMARY KEY AUTOINCREMENT, TypeId int, Query text, InsertDate varchar(10), IsActive bit);
CREATE TABLE "@DATA@QueryTypes" (Id INTEGER PRIMARY KEY AUTOINCREMENT, UniversalName varchar(20), DisplayName varchar(50), Description text);
INSERT INTO "@DATA@QueryTypes" (UniversalName, DisplayName, Description) VALUES ('INTERNAL', 'Internal', 'This type is used for internal queries only.');
INSERT INTO "@DATA@QueryTypes" (UniversalName, DisplayName, Description) VALUES ('WEBDATA', 'Web Data', 'This type is used by the web services that will return their results to the web');
