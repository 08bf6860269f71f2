-- Table ayreport, read by DbUtils.LoadProc (MySQL) and LoadProcSql: the reports a station offers.
create table if not exists ayreport (
  ayproc varchar(255) not null,       -- procedure name as hex text; the queries unhex it
  smen varchar(100) not null,         -- display name
  sck char(1) not null default '0',   -- '1' when the report is in use
  sty varchar(30) not null            -- report type
);
