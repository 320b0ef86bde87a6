CREATE TABLE IF NOT EXISTS gltran (brancode INT, vochtype VARCHAR(10), vochno VARCHAR(20), tranno INT,
  acctcode VARCHAR(15), refno VARCHAR(50), refdate DATE, remarks VARCHAR(200), drcrtype CHAR(1), drcrsign INT,
  amount DECIMAL(15,2), dramount DECIMAL(15,2), cramount DECIMAL(15,2), projcode VARCHAR(15));
CREATE TABLE IF NOT EXISTS glaccts (brancode INT, acctcode VARCHAR(15), acctdesc VARCHAR(100));
CREATE TABLE IF NOT EXISTS glmast (brancode INT, vochtype VARCHAR(10), vochno VARCHAR(20));
CREATE TABLE IF NOT EXISTS glprojects (brancode INT, projcode VARCHAR(15), projdesc VARCHAR(100));
