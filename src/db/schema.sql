-- The child-care centre's database: its tables, the dictionaries and one administrator.
-- A new database: mysql NAME < schema.sql

CREATE TABLE clients (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  firstname VARCHAR(128),
  lastname VARCHAR(128),
  midName VARCHAR(128),
  d_birth DATE,
  address VARCHAR(128),
  city VARCHAR(128),
  room VARCHAR(128),
  state VARCHAR(128),
  MotherPhoneC VARCHAR(128),
  FatherPhoneC VARCHAR(128),
  MotherPhoneExtC VARCHAR(128),
  FatherPhoneExtC VARCHAR(128),
  zip VARCHAR(128),
  county INT UNSIGNED,
  sex INT UNSIGNED,
  race INT UNSIGNED,
  ssn VARCHAR(128),
  medicaid VARCHAR(128),
  medicare VARCHAR(128),
  medicaidA VARCHAR(128),
  medicaidB VARCHAR(128),
  medicaidD VARCHAR(128),
  privInsurance VARCHAR(128),
  indigent VARCHAR(128),
  privpay VARCHAR(128),
  FatherEmail VARCHAR(128),
  MotherEmail VARCHAR(128),
  EmEmail1 VARCHAR(128),
  EmEmail2 VARCHAR(128),
  emname1 VARCHAR(128),
  emphone1h VARCHAR(128),
  emphone1w VARCHAR(128),
  emphoneext1h VARCHAR(128),
  emphoneext1w VARCHAR(128),
  emrel1 VARCHAR(128),
  emname2 VARCHAR(128),
  emphone2h VARCHAR(128),
  emphone2w VARCHAR(128),
  emphoneext2h VARCHAR(128),
  emphoneext2w VARCHAR(128),
  emrel2 VARCHAR(128),
  FatherName VARCHAR(128),
  FatherPhoneH VARCHAR(128),
  FatherPhoneW VARCHAR(128),
  FatherPhoneExtH VARCHAR(128),
  FatherPhoneExtW VARCHAR(128),
  MotherName VARCHAR(128),
  MotherPhoneH VARCHAR(128),
  MotherPhoneW VARCHAR(128),
  MotherPhoneExtH VARCHAR(128),
  MotherPhoneExtW VARCHAR(128),
  allergies TEXT,
  r_address VARCHAR(128),
  r_city VARCHAR(128),
  r_room VARCHAR(128),
  r_state VARCHAR(128),
  r_zip VARCHAR(128),
  r_county VARCHAR(128),
  schedule VARCHAR(7),
  immdate DATE,
  agreementdate DATE,
  livingType INT UNSIGNED,
  livingOther VARCHAR(128),
  code VARCHAR(128),
  msg TEXT,
  note TEXT,
  hospital VARCHAR(128),
  pcp VARCHAR(128),
  pcp_phone VARCHAR(128),
  caps INT UNSIGNED
);

CREATE TABLE operations (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  client INT UNSIGNED NOT NULL,
  type INT UNSIGNED NOT NULL,
  date DATE NOT NULL,
  comment VARCHAR(255)
);

CREATE TABLE payment_plan (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  client INT UNSIGNED NOT NULL,
  type INT UNSIGNED NOT NULL,
  amount FLOAT NOT NULL DEFAULT 0,
  coamount FLOAT NOT NULL DEFAULT 0,
  payer INT UNSIGNED,
  date DATE NOT NULL
);

CREATE TABLE pays (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  client INT UNSIGNED NOT NULL,
  date DATE NOT NULL,
  datefrom DATE,
  dateto DATE,
  amount FLOAT NOT NULL DEFAULT 0,
  cheque VARCHAR(64),
  direct VARCHAR(64),
  card INT UNSIGNED,
  caps INT UNSIGNED,
  credit INT UNSIGNED,
  payer INT UNSIGNED
);

CREATE TABLE print_records (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  type VARCHAR(64) NOT NULL,
  printId INT UNSIGNED,
  printCode VARCHAR(64),
  userId INT UNSIGNED,
  date DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE ratio (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  date DATE NOT NULL,
  gr INT UNSIGNED NOT NULL,
  staff10 INT,
  staff12 INT,
  UNIQUE KEY date_gr (date, gr)
);

CREATE TABLE vacations (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  client INT UNSIGNED NOT NULL,
  date DATE NOT NULL
);

CREATE TABLE holdinfo (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  client INT UNSIGNED NOT NULL,
  date DATE NOT NULL,
  dateto DATE
);

CREATE TABLE ingroupinfo (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  client INT UNSIGNED NOT NULL,
  gr INT UNSIGNED NOT NULL,
  date DATE NOT NULL,
  dateto DATE
);

CREATE TABLE clientvisit (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  clientid INT UNSIGNED NOT NULL,
  date DATE NOT NULL,
  afterschool INT UNSIGNED NOT NULL DEFAULT 0,
  UNIQUE KEY client_date (clientid, date)
);

CREATE TABLE pickupperson (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  clientid INT UNSIGNED NOT NULL,
  name VARCHAR(128) NOT NULL,
  isparent INT UNSIGNED NOT NULL DEFAULT 0,
  isactive INT UNSIGNED NOT NULL DEFAULT 1
);

-- written by the check-in tablet; type 0 = signed out, 1 = checked in; signature: Base64 image
CREATE TABLE sign (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  clientid INT UNSIGNED NOT NULL,
  type INT UNSIGNED NOT NULL,
  daterec DATETIME NOT NULL,
  signature MEDIUMTEXT,
  pickuppersonid INT UNSIGNED
);

CREATE TABLE files (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  section VARCHAR(32) NOT NULL,
  uid VARCHAR(64) NOT NULL,
  data LONGBLOB,
  UNIQUE KEY section_uid (section, uid)
);

CREATE TABLE localuser (
  id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(128) NOT NULL,
  initials VARCHAR(16) NOT NULL,
  password VARCHAR(128),
  phone VARCHAR(32),
  roles VARCHAR(64)
);

CREATE TABLE `group` (id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(64) NOT NULL);
CREATE TABLE race (id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(64) NOT NULL, abbreviation VARCHAR(8));
CREATE TABLE sex (id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(16) NOT NULL);
CREATE TABLE county (id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(64) NOT NULL);
CREATE TABLE livingarrangement (id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(64) NOT NULL);
CREATE TABLE payer (id INT UNSIGNED NOT NULL AUTO_INCREMENT PRIMARY KEY, name VARCHAR(64) NOT NULL);

INSERT INTO `group`(id, name) VALUES (1, 'Infants'), (2, 'Toddlers'), (3, 'Twos'), (4, 'Pre-K'), (5, 'School Age'), (6, 'Afterschool');
INSERT INTO sex(id, name) VALUES (1, 'Male'), (2, 'Female');
INSERT INTO race(id, name, abbreviation) VALUES (1, 'White', 'W'), (2, 'Black', 'B'), (3, 'Hispanic', 'H'), (4, 'Asian', 'A'), (5, 'Multiracial', 'M'), (6, 'Other', 'O');
INSERT INTO livingarrangement(id, name) VALUES (1, 'Both parents'), (2, 'Mother'), (3, 'Father'), (4, 'Other');
INSERT INTO county(id, name) VALUES (1, 'Fulton'), (2, 'DeKalb'), (3, 'Cobb'), (4, 'Gwinnett');
INSERT INTO payer(id, name) VALUES (1, 'CAPS'), (2, 'Pre-K Program');
-- initials ADM, password admin (Utils.text.EncodeUserPasswordBase64)
INSERT INTO localuser(name, initials, password, roles) VALUES ('Administrator', 'ADM', '4o214quG65696LGi6bWa6L6t77+97JeY5IOA7o+t45Wl44el6o6o6K206rmsfg==', 'admin,app');
