-- The handheld's database: the columns that frmEntry reads and writes.
create table Account (
    UniqueID integer primary key,
    Name text,
    Address1 text,
    Address2 text,
    AccountCode text,
    OldReading integer,
    NewReading integer,
    MeterSN text,
    NewMeterSN text,
    AMRSN text,
    NewAMRSN text,
    Status integer not null default 0,
    RouteID text,
    NewRouteID text,
    NewMeterResolutionID integer,
    DeviceTypeID integer,
    Latitude text,
    Longitude text,
    ExtraServices text not null default 'FFFFFFFFFFFF',
    StampStatusChange text,
    Deleted integer not null default 0
);

create table Config (
    UniqueID integer primary key,
    ConfigID integer not null,
    Code text,
    Descr text,
    Long1 integer,
    Deleted integer not null default 0
);

create table Setting (
    SettingID integer primary key,
    Code text
);
