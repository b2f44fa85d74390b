-- Stand-in for the route data that the office system loads onto the handheld: a few accounts and
-- the meter resolutions (ConfigID 10, Globals.iConfigIDMeterResolution).
insert into Config (UniqueID, ConfigID, Code, Descr, Long1, Deleted) values (101, 10, '1', '1 Gallon', 0, 0);
insert into Config (UniqueID, ConfigID, Code, Descr, Long1, Deleted) values (102, 10, '10', '10 Gallons', 0, 0);
insert into Config (UniqueID, ConfigID, Code, Descr, Long1, Deleted) values (103, 10, '100', '100 Gallons', 0, 0);
insert into Config (UniqueID, ConfigID, Code, Descr, Long1, Deleted) values (104, 10, '1000', '1000 Gallons', 0, 1);

insert into Account (UniqueID, Name, Address1, Address2, AccountCode, OldReading, MeterSN, AMRSN, RouteID)
    values (1, 'Ada Lovelace', '12 Elm Street', 'Springfield', '100234-01', 48213, 'M5512093', '70012345', 'R07');
insert into Account (UniqueID, Name, Address1, Address2, AccountCode, OldReading, NewReading, MeterSN, NewMeterSN,
        AMRSN, NewAMRSN, Status, RouteID, NewRouteID, NewMeterResolutionID, DeviceTypeID, ExtraServices)
    values (2, 'Alan Turing', '4 Oak Avenue', 'Springfield', '100871-02', 1022, 15, 'M5510001', 'N7730002',
        '30055511', '1100098765', 1, 'R07', 'R08', 102, 4, 'TFFTFFFFFFFF');
insert into Account (UniqueID, Name, Address1, Address2, AccountCode, OldReading, MeterSN, AMRSN, Status, RouteID)
    values (3, 'Grace Hopper', '9 Pine Road', 'Shelbyville', '200415-01', 773, 'M5523310', '80044417', 2, 'R12');
