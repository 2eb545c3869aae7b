-- ScannerDBe.sql: source of ScannerDBe.db3, the database bundled in Core.
-- Build: rm -f ScannerDBe.db3 && sqlite3 ScannerDBe.db3 < ScannerDBe.sql
--    or: python3 -c "import sqlite3; c=sqlite3.connect('ScannerDBe.db3'); c.executescript(open('ScannerDBe.sql', encoding='utf-8').read()); c.close()"
-- PID, Rel_PID_Variable and Variable follow the column types sqlite-net gives the models in
-- src/Models (it also runs CreateTables on them). Formula_Id and Interpretation_Id index the
-- interpretationFormulas and interpretationNameFunction tables of OBDII.readVariableValue.
-- Variables 0, 40, 88 and 127 are the support bitmaps of PIDs 0x00, 0x20, 0x40 and 0x60.

PRAGMA foreign_keys = OFF;
BEGIN TRANSACTION;

DROP TABLE IF EXISTS "PID";
DROP TABLE IF EXISTS "Rel_PID_Variable";
DROP TABLE IF EXISTS "Variable";
DROP TABLE IF EXISTS "DTCs";

CREATE TABLE "PID" (
  "PID_Id" integer primary key not null,
  "PID_Desc" varchar not null,
  "Returned_Bytes" integer,
  "Required_Delay_ms" integer
);

CREATE TABLE "Rel_PID_Variable" (
  "Variable_Id" integer,
  "PID_Id" integer
);

CREATE TABLE "Variable" (
  "Variable_Id" integer primary key not null,
  "Var_Desc" varchar not null,
  "Var_Desc_En" varchar,
  "Min" float,
  "Max" float,
  "Eng_Unit" varchar,
  "Formula_Id" integer,
  "Interpretation_Id" integer,
  "Is_Plottable" integer
);

CREATE TABLE "DTCs" (
  "DTC_Id" integer primary key not null,
  "Make" varchar,
  "DTC_Code" varchar not null,
  "DTC_Desc" varchar,
  "DTC_Desc_En" varchar
);
CREATE INDEX "DTCs_DTC_Code" ON "DTCs" ("DTC_Code");

-- SAE J1979 service 01 PIDs 0x00 to 0x60 (PID_Id = PID number, Returned_Bytes = data bytes).
INSERT INTO "PID" VALUES (0, 'PIDs supported [01 - 20]', 4, NULL); -- 0x00
INSERT INTO "PID" VALUES (1, 'Monitor status since DTCs cleared', 4, NULL); -- 0x01
INSERT INTO "PID" VALUES (2, 'Freeze DTC', 2, NULL); -- 0x02
INSERT INTO "PID" VALUES (3, 'Fuel system status', 2, NULL); -- 0x03
INSERT INTO "PID" VALUES (4, 'Calculated engine load', 1, NULL); -- 0x04
INSERT INTO "PID" VALUES (5, 'Engine coolant temperature', 1, NULL); -- 0x05
INSERT INTO "PID" VALUES (6, 'Short term fuel trim - Bank 1', 1, NULL); -- 0x06
INSERT INTO "PID" VALUES (7, 'Long term fuel trim - Bank 1', 1, NULL); -- 0x07
INSERT INTO "PID" VALUES (8, 'Short term fuel trim - Bank 2', 1, NULL); -- 0x08
INSERT INTO "PID" VALUES (9, 'Long term fuel trim - Bank 2', 1, NULL); -- 0x09
INSERT INTO "PID" VALUES (10, 'Fuel pressure (gauge pressure)', 1, NULL); -- 0x0A
INSERT INTO "PID" VALUES (11, 'Intake manifold absolute pressure', 1, NULL); -- 0x0B
INSERT INTO "PID" VALUES (12, 'Engine speed', 2, NULL); -- 0x0C
INSERT INTO "PID" VALUES (13, 'Vehicle speed', 1, NULL); -- 0x0D
INSERT INTO "PID" VALUES (14, 'Timing advance', 1, NULL); -- 0x0E
INSERT INTO "PID" VALUES (15, 'Intake air temperature', 1, NULL); -- 0x0F
INSERT INTO "PID" VALUES (16, 'Mass air flow sensor (MAF) air flow rate', 2, NULL); -- 0x10
INSERT INTO "PID" VALUES (17, 'Throttle position', 1, NULL); -- 0x11
INSERT INTO "PID" VALUES (18, 'Commanded secondary air status', 1, NULL); -- 0x12
INSERT INTO "PID" VALUES (19, 'Oxygen sensors present (in 2 banks)', 1, NULL); -- 0x13
INSERT INTO "PID" VALUES (20, 'Oxygen sensor 1: voltage and short term fuel trim', 2, NULL); -- 0x14
INSERT INTO "PID" VALUES (21, 'Oxygen sensor 2: voltage and short term fuel trim', 2, NULL); -- 0x15
INSERT INTO "PID" VALUES (22, 'Oxygen sensor 3: voltage and short term fuel trim', 2, NULL); -- 0x16
INSERT INTO "PID" VALUES (23, 'Oxygen sensor 4: voltage and short term fuel trim', 2, NULL); -- 0x17
INSERT INTO "PID" VALUES (24, 'Oxygen sensor 5: voltage and short term fuel trim', 2, NULL); -- 0x18
INSERT INTO "PID" VALUES (25, 'Oxygen sensor 6: voltage and short term fuel trim', 2, NULL); -- 0x19
INSERT INTO "PID" VALUES (26, 'Oxygen sensor 7: voltage and short term fuel trim', 2, NULL); -- 0x1A
INSERT INTO "PID" VALUES (27, 'Oxygen sensor 8: voltage and short term fuel trim', 2, NULL); -- 0x1B
INSERT INTO "PID" VALUES (28, 'OBD standards this vehicle conforms to', 1, NULL); -- 0x1C
INSERT INTO "PID" VALUES (29, 'Oxygen sensors present (in 4 banks)', 1, NULL); -- 0x1D
INSERT INTO "PID" VALUES (30, 'Auxiliary input status', 1, NULL); -- 0x1E
INSERT INTO "PID" VALUES (31, 'Run time since engine start', 2, NULL); -- 0x1F
INSERT INTO "PID" VALUES (32, 'PIDs supported [21 - 40]', 4, NULL); -- 0x20
INSERT INTO "PID" VALUES (33, 'Distance traveled with MIL on', 2, NULL); -- 0x21
INSERT INTO "PID" VALUES (34, 'Fuel rail pressure (relative to manifold vacuum)', 2, NULL); -- 0x22
INSERT INTO "PID" VALUES (35, 'Fuel rail gauge pressure (diesel, or gasoline direct injection)', 2, NULL); -- 0x23
INSERT INTO "PID" VALUES (36, 'Oxygen sensor 1: air-fuel equivalence ratio and voltage', 4, NULL); -- 0x24
INSERT INTO "PID" VALUES (37, 'Oxygen sensor 2: air-fuel equivalence ratio and voltage', 4, NULL); -- 0x25
INSERT INTO "PID" VALUES (38, 'Oxygen sensor 3: air-fuel equivalence ratio and voltage', 4, NULL); -- 0x26
INSERT INTO "PID" VALUES (39, 'Oxygen sensor 4: air-fuel equivalence ratio and voltage', 4, NULL); -- 0x27
INSERT INTO "PID" VALUES (40, 'Oxygen sensor 5: air-fuel equivalence ratio and voltage', 4, NULL); -- 0x28
INSERT INTO "PID" VALUES (41, 'Oxygen sensor 6: air-fuel equivalence ratio and voltage', 4, NULL); -- 0x29
INSERT INTO "PID" VALUES (42, 'Oxygen sensor 7: air-fuel equivalence ratio and voltage', 4, NULL); -- 0x2A
INSERT INTO "PID" VALUES (43, 'Oxygen sensor 8: air-fuel equivalence ratio and voltage', 4, NULL); -- 0x2B
INSERT INTO "PID" VALUES (44, 'Commanded EGR', 1, NULL); -- 0x2C
INSERT INTO "PID" VALUES (45, 'EGR error', 1, NULL); -- 0x2D
INSERT INTO "PID" VALUES (46, 'Commanded evaporative purge', 1, NULL); -- 0x2E
INSERT INTO "PID" VALUES (47, 'Fuel tank level input', 1, NULL); -- 0x2F
INSERT INTO "PID" VALUES (48, 'Warm-ups since codes cleared', 1, NULL); -- 0x30
INSERT INTO "PID" VALUES (49, 'Distance traveled since codes cleared', 2, NULL); -- 0x31
INSERT INTO "PID" VALUES (50, 'Evap. system vapor pressure', 2, NULL); -- 0x32
INSERT INTO "PID" VALUES (51, 'Absolute barometric pressure', 1, NULL); -- 0x33
INSERT INTO "PID" VALUES (52, 'Oxygen sensor 1: air-fuel equivalence ratio and current', 4, NULL); -- 0x34
INSERT INTO "PID" VALUES (53, 'Oxygen sensor 2: air-fuel equivalence ratio and current', 4, NULL); -- 0x35
INSERT INTO "PID" VALUES (54, 'Oxygen sensor 3: air-fuel equivalence ratio and current', 4, NULL); -- 0x36
INSERT INTO "PID" VALUES (55, 'Oxygen sensor 4: air-fuel equivalence ratio and current', 4, NULL); -- 0x37
INSERT INTO "PID" VALUES (56, 'Oxygen sensor 5: air-fuel equivalence ratio and current', 4, NULL); -- 0x38
INSERT INTO "PID" VALUES (57, 'Oxygen sensor 6: air-fuel equivalence ratio and current', 4, NULL); -- 0x39
INSERT INTO "PID" VALUES (58, 'Oxygen sensor 7: air-fuel equivalence ratio and current', 4, NULL); -- 0x3A
INSERT INTO "PID" VALUES (59, 'Oxygen sensor 8: air-fuel equivalence ratio and current', 4, NULL); -- 0x3B
INSERT INTO "PID" VALUES (60, 'Catalyst temperature: Bank 1, Sensor 1', 2, NULL); -- 0x3C
INSERT INTO "PID" VALUES (61, 'Catalyst temperature: Bank 2, Sensor 1', 2, NULL); -- 0x3D
INSERT INTO "PID" VALUES (62, 'Catalyst temperature: Bank 1, Sensor 2', 2, NULL); -- 0x3E
INSERT INTO "PID" VALUES (63, 'Catalyst temperature: Bank 2, Sensor 2', 2, NULL); -- 0x3F
INSERT INTO "PID" VALUES (64, 'PIDs supported [41 - 60]', 4, NULL); -- 0x40
INSERT INTO "PID" VALUES (65, 'Monitor status this drive cycle', 4, NULL); -- 0x41
INSERT INTO "PID" VALUES (66, 'Control module voltage', 2, NULL); -- 0x42
INSERT INTO "PID" VALUES (67, 'Absolute load value', 2, NULL); -- 0x43
INSERT INTO "PID" VALUES (68, 'Commanded air-fuel equivalence ratio', 2, NULL); -- 0x44
INSERT INTO "PID" VALUES (69, 'Relative throttle position', 1, NULL); -- 0x45
INSERT INTO "PID" VALUES (70, 'Ambient air temperature', 1, NULL); -- 0x46
INSERT INTO "PID" VALUES (71, 'Absolute throttle position B', 1, NULL); -- 0x47
INSERT INTO "PID" VALUES (72, 'Absolute throttle position C', 1, NULL); -- 0x48
INSERT INTO "PID" VALUES (73, 'Accelerator pedal position D', 1, NULL); -- 0x49
INSERT INTO "PID" VALUES (74, 'Accelerator pedal position E', 1, NULL); -- 0x4A
INSERT INTO "PID" VALUES (75, 'Accelerator pedal position F', 1, NULL); -- 0x4B
INSERT INTO "PID" VALUES (76, 'Commanded throttle actuator', 1, NULL); -- 0x4C
INSERT INTO "PID" VALUES (77, 'Time run with MIL on', 2, NULL); -- 0x4D
INSERT INTO "PID" VALUES (78, 'Time since trouble codes cleared', 2, NULL); -- 0x4E
INSERT INTO "PID" VALUES (79, 'Maximum values for equivalence ratio, oxygen sensor voltage, oxygen sensor current and intake manifold absolute pressure', 4, NULL); -- 0x4F
INSERT INTO "PID" VALUES (80, 'Maximum value for air flow rate from mass air flow sensor', 4, NULL); -- 0x50
INSERT INTO "PID" VALUES (81, 'Fuel type', 1, NULL); -- 0x51
INSERT INTO "PID" VALUES (82, 'Ethanol fuel percentage', 1, NULL); -- 0x52
INSERT INTO "PID" VALUES (83, 'Absolute evap system vapor pressure', 2, NULL); -- 0x53
INSERT INTO "PID" VALUES (84, 'Evap system vapor pressure', 2, NULL); -- 0x54
INSERT INTO "PID" VALUES (85, 'Short term secondary oxygen sensor trim, bank 1 and bank 3', 2, NULL); -- 0x55
INSERT INTO "PID" VALUES (86, 'Long term secondary oxygen sensor trim, bank 1 and bank 3', 2, NULL); -- 0x56
INSERT INTO "PID" VALUES (87, 'Short term secondary oxygen sensor trim, bank 2 and bank 4', 2, NULL); -- 0x57
INSERT INTO "PID" VALUES (88, 'Long term secondary oxygen sensor trim, bank 2 and bank 4', 2, NULL); -- 0x58
INSERT INTO "PID" VALUES (89, 'Fuel rail absolute pressure', 2, NULL); -- 0x59
INSERT INTO "PID" VALUES (90, 'Relative accelerator pedal position', 1, NULL); -- 0x5A
INSERT INTO "PID" VALUES (91, 'Hybrid battery pack remaining life', 1, NULL); -- 0x5B
INSERT INTO "PID" VALUES (92, 'Engine oil temperature', 1, NULL); -- 0x5C
INSERT INTO "PID" VALUES (93, 'Fuel injection timing', 2, NULL); -- 0x5D
INSERT INTO "PID" VALUES (94, 'Engine fuel rate', 2, NULL); -- 0x5E
INSERT INTO "PID" VALUES (95, 'Emission requirements to which vehicle is designed', 1, NULL); -- 0x5F
INSERT INTO "PID" VALUES (96, 'PIDs supported [61 - 80]', 4, NULL); -- 0x60

-- One row per value; Is_Plottable = 1 for numeric values (a formula, or interpretation 6).
-- (Variable_Id, Var_Desc (pt), Var_Desc_En, Min, Max, Eng_Unit, Formula_Id, Interpretation_Id, Is_Plottable)
INSERT INTO "Variable" VALUES (0, 'PIDs suportados [01 - 20]', 'PIDs supported [01 - 20]', NULL, NULL, NULL, NULL, 0, 0); -- PID 0x00
INSERT INTO "Variable" VALUES (1, 'Status dos monitores desde a limpeza dos DTCs', 'Monitor status since DTCs cleared', NULL, NULL, NULL, NULL, 1, 0); -- PID 0x01
INSERT INTO "Variable" VALUES (2, 'DTC que gerou o congelamento de dados', 'Freeze DTC', NULL, NULL, NULL, NULL, 2, 0); -- PID 0x02
INSERT INTO "Variable" VALUES (3, 'Status do sistema de combustível', 'Fuel system status', NULL, NULL, NULL, NULL, 3, 0); -- PID 0x03
INSERT INTO "Variable" VALUES (4, 'Carga calculada do motor', 'Calculated engine load', 0, 100, '%', 0, NULL, 1); -- PID 0x04
INSERT INTO "Variable" VALUES (5, 'Temperatura do líquido de arrefecimento', 'Engine coolant temperature', -40, 215, '°C', 1, NULL, 1); -- PID 0x05
INSERT INTO "Variable" VALUES (6, 'Ajuste de combustível de curto prazo - Banco 1', 'Short term fuel trim - Bank 1', -100, 99.2, '%', 2, NULL, 1); -- PID 0x06
INSERT INTO "Variable" VALUES (7, 'Ajuste de combustível de longo prazo - Banco 1', 'Long term fuel trim - Bank 1', -100, 99.2, '%', 2, NULL, 1); -- PID 0x07
INSERT INTO "Variable" VALUES (8, 'Ajuste de combustível de curto prazo - Banco 2', 'Short term fuel trim - Bank 2', -100, 99.2, '%', 2, NULL, 1); -- PID 0x08
INSERT INTO "Variable" VALUES (9, 'Ajuste de combustível de longo prazo - Banco 2', 'Long term fuel trim - Bank 2', -100, 99.2, '%', 2, NULL, 1); -- PID 0x09
INSERT INTO "Variable" VALUES (10, 'Pressão de combustível (manométrica)', 'Fuel pressure (gauge pressure)', 0, 765, 'kPa', 3, NULL, 1); -- PID 0x0A
INSERT INTO "Variable" VALUES (11, 'Pressão absoluta do coletor de admissão', 'Intake manifold absolute pressure', 0, 255, 'kPa', 4, NULL, 1); -- PID 0x0B
INSERT INTO "Variable" VALUES (12, 'Rotação do motor', 'Engine speed', 0, 16383.75, 'rpm', 5, NULL, 1); -- PID 0x0C
INSERT INTO "Variable" VALUES (13, 'Velocidade do veículo', 'Vehicle speed', 0, 255, 'km/h', 4, NULL, 1); -- PID 0x0D
INSERT INTO "Variable" VALUES (14, 'Avanço de ignição', 'Timing advance', -64, 63.5, '° before TDC', 6, NULL, 1); -- PID 0x0E
INSERT INTO "Variable" VALUES (15, 'Temperatura do ar de admissão', 'Intake air temperature', -40, 215, '°C', 1, NULL, 1); -- PID 0x0F
INSERT INTO "Variable" VALUES (16, 'Fluxo de ar do sensor de massa de ar (MAF)', 'Mass air flow sensor (MAF) air flow rate', 0, 655.35, 'g/s', 7, NULL, 1); -- PID 0x10
INSERT INTO "Variable" VALUES (17, 'Posição da borboleta', 'Throttle position', 0, 100, '%', 0, NULL, 1); -- PID 0x11
INSERT INTO "Variable" VALUES (18, 'Status do ar secundário comandado', 'Commanded secondary air status', NULL, NULL, NULL, NULL, 4, 0); -- PID 0x12
INSERT INTO "Variable" VALUES (19, 'Sensores de oxigênio presentes (em 2 bancos)', 'Oxygen sensors present (in 2 banks)', NULL, NULL, NULL, NULL, 5, 0); -- PID 0x13
INSERT INTO "Variable" VALUES (20, 'Tensão do sensor de oxigênio 1', 'Oxygen sensor 1 voltage', 0, 1.275, 'V', 8, NULL, 1); -- PID 0x14
INSERT INTO "Variable" VALUES (21, 'Ajuste de combustível de curto prazo do sensor de oxigênio 1', 'Oxygen sensor 1 short term fuel trim', -100, 99.2, '%', NULL, 6, 1); -- PID 0x14
INSERT INTO "Variable" VALUES (22, 'Tensão do sensor de oxigênio 2', 'Oxygen sensor 2 voltage', 0, 1.275, 'V', 8, NULL, 1); -- PID 0x15
INSERT INTO "Variable" VALUES (23, 'Ajuste de combustível de curto prazo do sensor de oxigênio 2', 'Oxygen sensor 2 short term fuel trim', -100, 99.2, '%', NULL, 6, 1); -- PID 0x15
INSERT INTO "Variable" VALUES (24, 'Tensão do sensor de oxigênio 3', 'Oxygen sensor 3 voltage', 0, 1.275, 'V', 8, NULL, 1); -- PID 0x16
INSERT INTO "Variable" VALUES (25, 'Ajuste de combustível de curto prazo do sensor de oxigênio 3', 'Oxygen sensor 3 short term fuel trim', -100, 99.2, '%', NULL, 6, 1); -- PID 0x16
INSERT INTO "Variable" VALUES (26, 'Tensão do sensor de oxigênio 4', 'Oxygen sensor 4 voltage', 0, 1.275, 'V', 8, NULL, 1); -- PID 0x17
INSERT INTO "Variable" VALUES (27, 'Ajuste de combustível de curto prazo do sensor de oxigênio 4', 'Oxygen sensor 4 short term fuel trim', -100, 99.2, '%', NULL, 6, 1); -- PID 0x17
INSERT INTO "Variable" VALUES (28, 'Tensão do sensor de oxigênio 5', 'Oxygen sensor 5 voltage', 0, 1.275, 'V', 8, NULL, 1); -- PID 0x18
INSERT INTO "Variable" VALUES (29, 'Ajuste de combustível de curto prazo do sensor de oxigênio 5', 'Oxygen sensor 5 short term fuel trim', -100, 99.2, '%', NULL, 6, 1); -- PID 0x18
INSERT INTO "Variable" VALUES (30, 'Tensão do sensor de oxigênio 6', 'Oxygen sensor 6 voltage', 0, 1.275, 'V', 8, NULL, 1); -- PID 0x19
INSERT INTO "Variable" VALUES (31, 'Ajuste de combustível de curto prazo do sensor de oxigênio 6', 'Oxygen sensor 6 short term fuel trim', -100, 99.2, '%', NULL, 6, 1); -- PID 0x19
INSERT INTO "Variable" VALUES (32, 'Tensão do sensor de oxigênio 7', 'Oxygen sensor 7 voltage', 0, 1.275, 'V', 8, NULL, 1); -- PID 0x1A
INSERT INTO "Variable" VALUES (33, 'Ajuste de combustível de curto prazo do sensor de oxigênio 7', 'Oxygen sensor 7 short term fuel trim', -100, 99.2, '%', NULL, 6, 1); -- PID 0x1A
INSERT INTO "Variable" VALUES (34, 'Tensão do sensor de oxigênio 8', 'Oxygen sensor 8 voltage', 0, 1.275, 'V', 8, NULL, 1); -- PID 0x1B
INSERT INTO "Variable" VALUES (35, 'Ajuste de combustível de curto prazo do sensor de oxigênio 8', 'Oxygen sensor 8 short term fuel trim', -100, 99.2, '%', NULL, 6, 1); -- PID 0x1B
INSERT INTO "Variable" VALUES (36, 'Padrões OBD que o veículo atende', 'OBD standards this vehicle conforms to', NULL, NULL, NULL, NULL, 7, 0); -- PID 0x1C
INSERT INTO "Variable" VALUES (37, 'Sensores de oxigênio presentes (em 4 bancos)', 'Oxygen sensors present (in 4 banks)', NULL, NULL, NULL, NULL, 8, 0); -- PID 0x1D
INSERT INTO "Variable" VALUES (38, 'Status da entrada auxiliar (PTO)', 'Auxiliary input status (PTO)', NULL, NULL, NULL, NULL, 9, 0); -- PID 0x1E
INSERT INTO "Variable" VALUES (39, 'Tempo de funcionamento desde a partida do motor', 'Run time since engine start', 0, 65535, 's', 9, NULL, 1); -- PID 0x1F
INSERT INTO "Variable" VALUES (40, 'PIDs suportados [21 - 40]', 'PIDs supported [21 - 40]', NULL, NULL, NULL, NULL, 10, 0); -- PID 0x20
INSERT INTO "Variable" VALUES (41, 'Distância percorrida com a MIL acesa', 'Distance traveled with MIL on', 0, 65535, 'km', 9, NULL, 1); -- PID 0x21
INSERT INTO "Variable" VALUES (42, 'Pressão da flauta de combustível (relativa ao vácuo do coletor)', 'Fuel rail pressure (relative to manifold vacuum)', 0, 5177.265, 'kPa', 10, NULL, 1); -- PID 0x22
INSERT INTO "Variable" VALUES (43, 'Pressão manométrica da flauta de combustível (diesel ou injeção direta)', 'Fuel rail gauge pressure (diesel, or gasoline direct injection)', 0, 655350, 'kPa', 11, NULL, 1); -- PID 0x23
INSERT INTO "Variable" VALUES (44, 'Razão de equivalência ar-combustível do sensor de oxigênio 1', 'Oxygen sensor 1 air-fuel equivalence ratio', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x24
INSERT INTO "Variable" VALUES (45, 'Tensão do sensor de oxigênio 1 (banda larga)', 'Oxygen sensor 1 voltage (wide range)', 0, 8, 'V', 13, NULL, 1); -- PID 0x24
INSERT INTO "Variable" VALUES (46, 'Razão de equivalência ar-combustível do sensor de oxigênio 2', 'Oxygen sensor 2 air-fuel equivalence ratio', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x25
INSERT INTO "Variable" VALUES (47, 'Tensão do sensor de oxigênio 2 (banda larga)', 'Oxygen sensor 2 voltage (wide range)', 0, 8, 'V', 13, NULL, 1); -- PID 0x25
INSERT INTO "Variable" VALUES (48, 'Razão de equivalência ar-combustível do sensor de oxigênio 3', 'Oxygen sensor 3 air-fuel equivalence ratio', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x26
INSERT INTO "Variable" VALUES (49, 'Tensão do sensor de oxigênio 3 (banda larga)', 'Oxygen sensor 3 voltage (wide range)', 0, 8, 'V', 13, NULL, 1); -- PID 0x26
INSERT INTO "Variable" VALUES (50, 'Razão de equivalência ar-combustível do sensor de oxigênio 4', 'Oxygen sensor 4 air-fuel equivalence ratio', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x27
INSERT INTO "Variable" VALUES (51, 'Tensão do sensor de oxigênio 4 (banda larga)', 'Oxygen sensor 4 voltage (wide range)', 0, 8, 'V', 13, NULL, 1); -- PID 0x27
INSERT INTO "Variable" VALUES (52, 'Razão de equivalência ar-combustível do sensor de oxigênio 5', 'Oxygen sensor 5 air-fuel equivalence ratio', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x28
INSERT INTO "Variable" VALUES (53, 'Tensão do sensor de oxigênio 5 (banda larga)', 'Oxygen sensor 5 voltage (wide range)', 0, 8, 'V', 13, NULL, 1); -- PID 0x28
INSERT INTO "Variable" VALUES (54, 'Razão de equivalência ar-combustível do sensor de oxigênio 6', 'Oxygen sensor 6 air-fuel equivalence ratio', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x29
INSERT INTO "Variable" VALUES (55, 'Tensão do sensor de oxigênio 6 (banda larga)', 'Oxygen sensor 6 voltage (wide range)', 0, 8, 'V', 13, NULL, 1); -- PID 0x29
INSERT INTO "Variable" VALUES (56, 'Razão de equivalência ar-combustível do sensor de oxigênio 7', 'Oxygen sensor 7 air-fuel equivalence ratio', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x2A
INSERT INTO "Variable" VALUES (57, 'Tensão do sensor de oxigênio 7 (banda larga)', 'Oxygen sensor 7 voltage (wide range)', 0, 8, 'V', 13, NULL, 1); -- PID 0x2A
INSERT INTO "Variable" VALUES (58, 'Razão de equivalência ar-combustível do sensor de oxigênio 8', 'Oxygen sensor 8 air-fuel equivalence ratio', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x2B
INSERT INTO "Variable" VALUES (59, 'Tensão do sensor de oxigênio 8 (banda larga)', 'Oxygen sensor 8 voltage (wide range)', 0, 8, 'V', 13, NULL, 1); -- PID 0x2B
INSERT INTO "Variable" VALUES (60, 'EGR comandada', 'Commanded EGR', 0, 100, '%', 0, NULL, 1); -- PID 0x2C
INSERT INTO "Variable" VALUES (61, 'Erro da EGR', 'EGR error', -100, 99.2, '%', 2, NULL, 1); -- PID 0x2D
INSERT INTO "Variable" VALUES (62, 'Purga evaporativa comandada', 'Commanded evaporative purge', 0, 100, '%', 0, NULL, 1); -- PID 0x2E
INSERT INTO "Variable" VALUES (63, 'Nível do tanque de combustível', 'Fuel tank level input', 0, 100, '%', 0, NULL, 1); -- PID 0x2F
INSERT INTO "Variable" VALUES (64, 'Aquecimentos desde a limpeza dos códigos', 'Warm-ups since codes cleared', 0, 255, 'count', 4, NULL, 1); -- PID 0x30
INSERT INTO "Variable" VALUES (65, 'Distância percorrida desde a limpeza dos códigos', 'Distance traveled since codes cleared', 0, 65535, 'km', 9, NULL, 1); -- PID 0x31
INSERT INTO "Variable" VALUES (66, 'Pressão de vapor do sistema evaporativo', 'Evap. system vapor pressure', 0, 16383.75, 'Pa', 5, NULL, 1); -- PID 0x32
INSERT INTO "Variable" VALUES (67, 'Pressão barométrica absoluta', 'Absolute barometric pressure', 0, 255, 'kPa', 4, NULL, 1); -- PID 0x33
INSERT INTO "Variable" VALUES (68, 'Razão de equivalência ar-combustível do sensor de oxigênio 1 (tipo corrente)', 'Oxygen sensor 1 air-fuel equivalence ratio (current type)', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x34
INSERT INTO "Variable" VALUES (69, 'Corrente do sensor de oxigênio 1', 'Oxygen sensor 1 current', -128, 128, 'mA', 14, NULL, 1); -- PID 0x34
INSERT INTO "Variable" VALUES (70, 'Razão de equivalência ar-combustível do sensor de oxigênio 2 (tipo corrente)', 'Oxygen sensor 2 air-fuel equivalence ratio (current type)', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x35
INSERT INTO "Variable" VALUES (71, 'Corrente do sensor de oxigênio 2', 'Oxygen sensor 2 current', -128, 128, 'mA', 14, NULL, 1); -- PID 0x35
INSERT INTO "Variable" VALUES (72, 'Razão de equivalência ar-combustível do sensor de oxigênio 3 (tipo corrente)', 'Oxygen sensor 3 air-fuel equivalence ratio (current type)', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x36
INSERT INTO "Variable" VALUES (73, 'Corrente do sensor de oxigênio 3', 'Oxygen sensor 3 current', -128, 128, 'mA', 14, NULL, 1); -- PID 0x36
INSERT INTO "Variable" VALUES (74, 'Razão de equivalência ar-combustível do sensor de oxigênio 4 (tipo corrente)', 'Oxygen sensor 4 air-fuel equivalence ratio (current type)', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x37
INSERT INTO "Variable" VALUES (75, 'Corrente do sensor de oxigênio 4', 'Oxygen sensor 4 current', -128, 128, 'mA', 14, NULL, 1); -- PID 0x37
INSERT INTO "Variable" VALUES (76, 'Razão de equivalência ar-combustível do sensor de oxigênio 5 (tipo corrente)', 'Oxygen sensor 5 air-fuel equivalence ratio (current type)', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x38
INSERT INTO "Variable" VALUES (77, 'Corrente do sensor de oxigênio 5', 'Oxygen sensor 5 current', -128, 128, 'mA', 14, NULL, 1); -- PID 0x38
INSERT INTO "Variable" VALUES (78, 'Razão de equivalência ar-combustível do sensor de oxigênio 6 (tipo corrente)', 'Oxygen sensor 6 air-fuel equivalence ratio (current type)', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x39
INSERT INTO "Variable" VALUES (79, 'Corrente do sensor de oxigênio 6', 'Oxygen sensor 6 current', -128, 128, 'mA', 14, NULL, 1); -- PID 0x39
INSERT INTO "Variable" VALUES (80, 'Razão de equivalência ar-combustível do sensor de oxigênio 7 (tipo corrente)', 'Oxygen sensor 7 air-fuel equivalence ratio (current type)', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x3A
INSERT INTO "Variable" VALUES (81, 'Corrente do sensor de oxigênio 7', 'Oxygen sensor 7 current', -128, 128, 'mA', 14, NULL, 1); -- PID 0x3A
INSERT INTO "Variable" VALUES (82, 'Razão de equivalência ar-combustível do sensor de oxigênio 8 (tipo corrente)', 'Oxygen sensor 8 air-fuel equivalence ratio (current type)', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x3B
INSERT INTO "Variable" VALUES (83, 'Corrente do sensor de oxigênio 8', 'Oxygen sensor 8 current', -128, 128, 'mA', 14, NULL, 1); -- PID 0x3B
INSERT INTO "Variable" VALUES (84, 'Temperatura do catalisador: Banco 1, Sensor 1', 'Catalyst temperature: Bank 1, Sensor 1', -40, 6513.5, '°C', 15, NULL, 1); -- PID 0x3C
INSERT INTO "Variable" VALUES (85, 'Temperatura do catalisador: Banco 2, Sensor 1', 'Catalyst temperature: Bank 2, Sensor 1', -40, 6513.5, '°C', 15, NULL, 1); -- PID 0x3D
INSERT INTO "Variable" VALUES (86, 'Temperatura do catalisador: Banco 1, Sensor 2', 'Catalyst temperature: Bank 1, Sensor 2', -40, 6513.5, '°C', 15, NULL, 1); -- PID 0x3E
INSERT INTO "Variable" VALUES (87, 'Temperatura do catalisador: Banco 2, Sensor 2', 'Catalyst temperature: Bank 2, Sensor 2', -40, 6513.5, '°C', 15, NULL, 1); -- PID 0x3F
INSERT INTO "Variable" VALUES (88, 'PIDs suportados [41 - 60]', 'PIDs supported [41 - 60]', NULL, NULL, NULL, NULL, 11, 0); -- PID 0x40
INSERT INTO "Variable" VALUES (89, 'Status dos monitores neste ciclo de condução', 'Monitor status this drive cycle', NULL, NULL, NULL, NULL, 12, 0); -- PID 0x41
INSERT INTO "Variable" VALUES (90, 'Tensão do módulo de controle', 'Control module voltage', 0, 65.535, 'V', 16, NULL, 1); -- PID 0x42
INSERT INTO "Variable" VALUES (91, 'Valor absoluto de carga', 'Absolute load value', 0, 25700, '%', 17, NULL, 1); -- PID 0x43
INSERT INTO "Variable" VALUES (92, 'Razão de equivalência ar-combustível comandada', 'Commanded air-fuel equivalence ratio', 0, 2, 'ratio', 12, NULL, 1); -- PID 0x44
INSERT INTO "Variable" VALUES (93, 'Posição relativa da borboleta', 'Relative throttle position', 0, 100, '%', 0, NULL, 1); -- PID 0x45
INSERT INTO "Variable" VALUES (94, 'Temperatura do ar ambiente', 'Ambient air temperature', -40, 215, '°C', 1, NULL, 1); -- PID 0x46
INSERT INTO "Variable" VALUES (95, 'Posição absoluta da borboleta B', 'Absolute throttle position B', 0, 100, '%', 0, NULL, 1); -- PID 0x47
INSERT INTO "Variable" VALUES (96, 'Posição absoluta da borboleta C', 'Absolute throttle position C', 0, 100, '%', 0, NULL, 1); -- PID 0x48
INSERT INTO "Variable" VALUES (97, 'Posição do pedal do acelerador D', 'Accelerator pedal position D', 0, 100, '%', 0, NULL, 1); -- PID 0x49
INSERT INTO "Variable" VALUES (98, 'Posição do pedal do acelerador E', 'Accelerator pedal position E', 0, 100, '%', 0, NULL, 1); -- PID 0x4A
INSERT INTO "Variable" VALUES (99, 'Posição do pedal do acelerador F', 'Accelerator pedal position F', 0, 100, '%', 0, NULL, 1); -- PID 0x4B
INSERT INTO "Variable" VALUES (100, 'Atuador da borboleta comandado', 'Commanded throttle actuator', 0, 100, '%', 0, NULL, 1); -- PID 0x4C
INSERT INTO "Variable" VALUES (101, 'Tempo de funcionamento com a MIL acesa', 'Time run with MIL on', 0, 65535, 'min', 9, NULL, 1); -- PID 0x4D
INSERT INTO "Variable" VALUES (102, 'Tempo desde a limpeza dos códigos de falha', 'Time since trouble codes cleared', 0, 65535, 'min', 9, NULL, 1); -- PID 0x4E
INSERT INTO "Variable" VALUES (103, 'Valor máximo da razão de equivalência ar-combustível', 'Maximum value for air-fuel equivalence ratio', 0, 255, 'ratio', 4, NULL, 1); -- PID 0x4F
INSERT INTO "Variable" VALUES (104, 'Valor máximo da tensão do sensor de oxigênio', 'Maximum value for oxygen sensor voltage', 0, 255, 'V', 30, NULL, 1); -- PID 0x4F
INSERT INTO "Variable" VALUES (105, 'Valor máximo da corrente do sensor de oxigênio', 'Maximum value for oxygen sensor current', 0, 255, 'mA', 31, NULL, 1); -- PID 0x4F
INSERT INTO "Variable" VALUES (106, 'Valor máximo da pressão absoluta do coletor de admissão', 'Maximum value for intake manifold absolute pressure', 0, 2550, 'kPa', 18, NULL, 1); -- PID 0x4F
INSERT INTO "Variable" VALUES (107, 'Valor máximo do fluxo de ar do sensor de massa de ar', 'Maximum value for air flow rate from mass air flow sensor', 0, 2550, 'g/s', 19, NULL, 1); -- PID 0x50
INSERT INTO "Variable" VALUES (108, 'Tipo de combustível', 'Fuel type', NULL, NULL, NULL, NULL, 13, 0); -- PID 0x51
INSERT INTO "Variable" VALUES (109, 'Percentual de etanol no combustível', 'Ethanol fuel percentage', 0, 100, '%', 0, NULL, 1); -- PID 0x52
INSERT INTO "Variable" VALUES (110, 'Pressão absoluta de vapor do sistema evaporativo', 'Absolute evap system vapor pressure', 0, 327.675, 'kPa', 20, NULL, 1); -- PID 0x53
INSERT INTO "Variable" VALUES (111, 'Pressão de vapor do sistema evaporativo (estendida)', 'Evap system vapor pressure', -32767, 32768, 'Pa', 21, NULL, 1); -- PID 0x54
INSERT INTO "Variable" VALUES (112, 'Ajuste de curto prazo do sensor de oxigênio secundário - Banco 1', 'Short term secondary oxygen sensor trim - Bank 1', -100, 99.2, '%', 2, NULL, 1); -- PID 0x55
INSERT INTO "Variable" VALUES (113, 'Ajuste de curto prazo do sensor de oxigênio secundário - Banco 3', 'Short term secondary oxygen sensor trim - Bank 3', -100, 99.2, '%', NULL, 6, 1); -- PID 0x55
INSERT INTO "Variable" VALUES (114, 'Ajuste de longo prazo do sensor de oxigênio secundário - Banco 1', 'Long term secondary oxygen sensor trim - Bank 1', -100, 99.2, '%', 2, NULL, 1); -- PID 0x56
INSERT INTO "Variable" VALUES (115, 'Ajuste de longo prazo do sensor de oxigênio secundário - Banco 3', 'Long term secondary oxygen sensor trim - Bank 3', -100, 99.2, '%', NULL, 6, 1); -- PID 0x56
INSERT INTO "Variable" VALUES (116, 'Ajuste de curto prazo do sensor de oxigênio secundário - Banco 2', 'Short term secondary oxygen sensor trim - Bank 2', -100, 99.2, '%', 2, NULL, 1); -- PID 0x57
INSERT INTO "Variable" VALUES (117, 'Ajuste de curto prazo do sensor de oxigênio secundário - Banco 4', 'Short term secondary oxygen sensor trim - Bank 4', -100, 99.2, '%', NULL, 6, 1); -- PID 0x57
INSERT INTO "Variable" VALUES (118, 'Ajuste de longo prazo do sensor de oxigênio secundário - Banco 2', 'Long term secondary oxygen sensor trim - Bank 2', -100, 99.2, '%', 2, NULL, 1); -- PID 0x58
INSERT INTO "Variable" VALUES (119, 'Ajuste de longo prazo do sensor de oxigênio secundário - Banco 4', 'Long term secondary oxygen sensor trim - Bank 4', -100, 99.2, '%', NULL, 6, 1); -- PID 0x58
INSERT INTO "Variable" VALUES (120, 'Pressão absoluta da flauta de combustível', 'Fuel rail absolute pressure', 0, 655350, 'kPa', 11, NULL, 1); -- PID 0x59
INSERT INTO "Variable" VALUES (121, 'Posição relativa do pedal do acelerador', 'Relative accelerator pedal position', 0, 100, '%', 0, NULL, 1); -- PID 0x5A
INSERT INTO "Variable" VALUES (122, 'Vida restante da bateria híbrida', 'Hybrid battery pack remaining life', 0, 100, '%', 0, NULL, 1); -- PID 0x5B
INSERT INTO "Variable" VALUES (123, 'Temperatura do óleo do motor', 'Engine oil temperature', -40, 210, '°C', 1, NULL, 1); -- PID 0x5C
INSERT INTO "Variable" VALUES (124, 'Ponto de injeção de combustível', 'Fuel injection timing', -210, 301.992, '°', 23, NULL, 1); -- PID 0x5D
INSERT INTO "Variable" VALUES (125, 'Consumo de combustível do motor', 'Engine fuel rate', 0, 3212.75, 'L/h', 24, NULL, 1); -- PID 0x5E
INSERT INTO "Variable" VALUES (126, 'Requisitos de emissões para os quais o veículo foi projetado', 'Emission requirements to which vehicle is designed', NULL, NULL, NULL, NULL, NULL, 0); -- PID 0x5F
INSERT INTO "Variable" VALUES (127, 'PIDs suportados [61 - 80]', 'PIDs supported [61 - 80]', NULL, NULL, NULL, NULL, 14, 0); -- PID 0x60

-- Each variable's PID.
INSERT INTO "Rel_PID_Variable" VALUES (0, 0); -- 0x00
INSERT INTO "Rel_PID_Variable" VALUES (1, 1); -- 0x01
INSERT INTO "Rel_PID_Variable" VALUES (2, 2); -- 0x02
INSERT INTO "Rel_PID_Variable" VALUES (3, 3); -- 0x03
INSERT INTO "Rel_PID_Variable" VALUES (4, 4); -- 0x04
INSERT INTO "Rel_PID_Variable" VALUES (5, 5); -- 0x05
INSERT INTO "Rel_PID_Variable" VALUES (6, 6); -- 0x06
INSERT INTO "Rel_PID_Variable" VALUES (7, 7); -- 0x07
INSERT INTO "Rel_PID_Variable" VALUES (8, 8); -- 0x08
INSERT INTO "Rel_PID_Variable" VALUES (9, 9); -- 0x09
INSERT INTO "Rel_PID_Variable" VALUES (10, 10); -- 0x0A
INSERT INTO "Rel_PID_Variable" VALUES (11, 11); -- 0x0B
INSERT INTO "Rel_PID_Variable" VALUES (12, 12); -- 0x0C
INSERT INTO "Rel_PID_Variable" VALUES (13, 13); -- 0x0D
INSERT INTO "Rel_PID_Variable" VALUES (14, 14); -- 0x0E
INSERT INTO "Rel_PID_Variable" VALUES (15, 15); -- 0x0F
INSERT INTO "Rel_PID_Variable" VALUES (16, 16); -- 0x10
INSERT INTO "Rel_PID_Variable" VALUES (17, 17); -- 0x11
INSERT INTO "Rel_PID_Variable" VALUES (18, 18); -- 0x12
INSERT INTO "Rel_PID_Variable" VALUES (19, 19); -- 0x13
INSERT INTO "Rel_PID_Variable" VALUES (20, 20); -- 0x14
INSERT INTO "Rel_PID_Variable" VALUES (21, 20); -- 0x14
INSERT INTO "Rel_PID_Variable" VALUES (22, 21); -- 0x15
INSERT INTO "Rel_PID_Variable" VALUES (23, 21); -- 0x15
INSERT INTO "Rel_PID_Variable" VALUES (24, 22); -- 0x16
INSERT INTO "Rel_PID_Variable" VALUES (25, 22); -- 0x16
INSERT INTO "Rel_PID_Variable" VALUES (26, 23); -- 0x17
INSERT INTO "Rel_PID_Variable" VALUES (27, 23); -- 0x17
INSERT INTO "Rel_PID_Variable" VALUES (28, 24); -- 0x18
INSERT INTO "Rel_PID_Variable" VALUES (29, 24); -- 0x18
INSERT INTO "Rel_PID_Variable" VALUES (30, 25); -- 0x19
INSERT INTO "Rel_PID_Variable" VALUES (31, 25); -- 0x19
INSERT INTO "Rel_PID_Variable" VALUES (32, 26); -- 0x1A
INSERT INTO "Rel_PID_Variable" VALUES (33, 26); -- 0x1A
INSERT INTO "Rel_PID_Variable" VALUES (34, 27); -- 0x1B
INSERT INTO "Rel_PID_Variable" VALUES (35, 27); -- 0x1B
INSERT INTO "Rel_PID_Variable" VALUES (36, 28); -- 0x1C
INSERT INTO "Rel_PID_Variable" VALUES (37, 29); -- 0x1D
INSERT INTO "Rel_PID_Variable" VALUES (38, 30); -- 0x1E
INSERT INTO "Rel_PID_Variable" VALUES (39, 31); -- 0x1F
INSERT INTO "Rel_PID_Variable" VALUES (40, 32); -- 0x20
INSERT INTO "Rel_PID_Variable" VALUES (41, 33); -- 0x21
INSERT INTO "Rel_PID_Variable" VALUES (42, 34); -- 0x22
INSERT INTO "Rel_PID_Variable" VALUES (43, 35); -- 0x23
INSERT INTO "Rel_PID_Variable" VALUES (44, 36); -- 0x24
INSERT INTO "Rel_PID_Variable" VALUES (45, 36); -- 0x24
INSERT INTO "Rel_PID_Variable" VALUES (46, 37); -- 0x25
INSERT INTO "Rel_PID_Variable" VALUES (47, 37); -- 0x25
INSERT INTO "Rel_PID_Variable" VALUES (48, 38); -- 0x26
INSERT INTO "Rel_PID_Variable" VALUES (49, 38); -- 0x26
INSERT INTO "Rel_PID_Variable" VALUES (50, 39); -- 0x27
INSERT INTO "Rel_PID_Variable" VALUES (51, 39); -- 0x27
INSERT INTO "Rel_PID_Variable" VALUES (52, 40); -- 0x28
INSERT INTO "Rel_PID_Variable" VALUES (53, 40); -- 0x28
INSERT INTO "Rel_PID_Variable" VALUES (54, 41); -- 0x29
INSERT INTO "Rel_PID_Variable" VALUES (55, 41); -- 0x29
INSERT INTO "Rel_PID_Variable" VALUES (56, 42); -- 0x2A
INSERT INTO "Rel_PID_Variable" VALUES (57, 42); -- 0x2A
INSERT INTO "Rel_PID_Variable" VALUES (58, 43); -- 0x2B
INSERT INTO "Rel_PID_Variable" VALUES (59, 43); -- 0x2B
INSERT INTO "Rel_PID_Variable" VALUES (60, 44); -- 0x2C
INSERT INTO "Rel_PID_Variable" VALUES (61, 45); -- 0x2D
INSERT INTO "Rel_PID_Variable" VALUES (62, 46); -- 0x2E
INSERT INTO "Rel_PID_Variable" VALUES (63, 47); -- 0x2F
INSERT INTO "Rel_PID_Variable" VALUES (64, 48); -- 0x30
INSERT INTO "Rel_PID_Variable" VALUES (65, 49); -- 0x31
INSERT INTO "Rel_PID_Variable" VALUES (66, 50); -- 0x32
INSERT INTO "Rel_PID_Variable" VALUES (67, 51); -- 0x33
INSERT INTO "Rel_PID_Variable" VALUES (68, 52); -- 0x34
INSERT INTO "Rel_PID_Variable" VALUES (69, 52); -- 0x34
INSERT INTO "Rel_PID_Variable" VALUES (70, 53); -- 0x35
INSERT INTO "Rel_PID_Variable" VALUES (71, 53); -- 0x35
INSERT INTO "Rel_PID_Variable" VALUES (72, 54); -- 0x36
INSERT INTO "Rel_PID_Variable" VALUES (73, 54); -- 0x36
INSERT INTO "Rel_PID_Variable" VALUES (74, 55); -- 0x37
INSERT INTO "Rel_PID_Variable" VALUES (75, 55); -- 0x37
INSERT INTO "Rel_PID_Variable" VALUES (76, 56); -- 0x38
INSERT INTO "Rel_PID_Variable" VALUES (77, 56); -- 0x38
INSERT INTO "Rel_PID_Variable" VALUES (78, 57); -- 0x39
INSERT INTO "Rel_PID_Variable" VALUES (79, 57); -- 0x39
INSERT INTO "Rel_PID_Variable" VALUES (80, 58); -- 0x3A
INSERT INTO "Rel_PID_Variable" VALUES (81, 58); -- 0x3A
INSERT INTO "Rel_PID_Variable" VALUES (82, 59); -- 0x3B
INSERT INTO "Rel_PID_Variable" VALUES (83, 59); -- 0x3B
INSERT INTO "Rel_PID_Variable" VALUES (84, 60); -- 0x3C
INSERT INTO "Rel_PID_Variable" VALUES (85, 61); -- 0x3D
INSERT INTO "Rel_PID_Variable" VALUES (86, 62); -- 0x3E
INSERT INTO "Rel_PID_Variable" VALUES (87, 63); -- 0x3F
INSERT INTO "Rel_PID_Variable" VALUES (88, 64); -- 0x40
INSERT INTO "Rel_PID_Variable" VALUES (89, 65); -- 0x41
INSERT INTO "Rel_PID_Variable" VALUES (90, 66); -- 0x42
INSERT INTO "Rel_PID_Variable" VALUES (91, 67); -- 0x43
INSERT INTO "Rel_PID_Variable" VALUES (92, 68); -- 0x44
INSERT INTO "Rel_PID_Variable" VALUES (93, 69); -- 0x45
INSERT INTO "Rel_PID_Variable" VALUES (94, 70); -- 0x46
INSERT INTO "Rel_PID_Variable" VALUES (95, 71); -- 0x47
INSERT INTO "Rel_PID_Variable" VALUES (96, 72); -- 0x48
INSERT INTO "Rel_PID_Variable" VALUES (97, 73); -- 0x49
INSERT INTO "Rel_PID_Variable" VALUES (98, 74); -- 0x4A
INSERT INTO "Rel_PID_Variable" VALUES (99, 75); -- 0x4B
INSERT INTO "Rel_PID_Variable" VALUES (100, 76); -- 0x4C
INSERT INTO "Rel_PID_Variable" VALUES (101, 77); -- 0x4D
INSERT INTO "Rel_PID_Variable" VALUES (102, 78); -- 0x4E
INSERT INTO "Rel_PID_Variable" VALUES (103, 79); -- 0x4F
INSERT INTO "Rel_PID_Variable" VALUES (104, 79); -- 0x4F
INSERT INTO "Rel_PID_Variable" VALUES (105, 79); -- 0x4F
INSERT INTO "Rel_PID_Variable" VALUES (106, 79); -- 0x4F
INSERT INTO "Rel_PID_Variable" VALUES (107, 80); -- 0x50
INSERT INTO "Rel_PID_Variable" VALUES (108, 81); -- 0x51
INSERT INTO "Rel_PID_Variable" VALUES (109, 82); -- 0x52
INSERT INTO "Rel_PID_Variable" VALUES (110, 83); -- 0x53
INSERT INTO "Rel_PID_Variable" VALUES (111, 84); -- 0x54
INSERT INTO "Rel_PID_Variable" VALUES (112, 85); -- 0x55
INSERT INTO "Rel_PID_Variable" VALUES (113, 85); -- 0x55
INSERT INTO "Rel_PID_Variable" VALUES (114, 86); -- 0x56
INSERT INTO "Rel_PID_Variable" VALUES (115, 86); -- 0x56
INSERT INTO "Rel_PID_Variable" VALUES (116, 87); -- 0x57
INSERT INTO "Rel_PID_Variable" VALUES (117, 87); -- 0x57
INSERT INTO "Rel_PID_Variable" VALUES (118, 88); -- 0x58
INSERT INTO "Rel_PID_Variable" VALUES (119, 88); -- 0x58
INSERT INTO "Rel_PID_Variable" VALUES (120, 89); -- 0x59
INSERT INTO "Rel_PID_Variable" VALUES (121, 90); -- 0x5A
INSERT INTO "Rel_PID_Variable" VALUES (122, 91); -- 0x5B
INSERT INTO "Rel_PID_Variable" VALUES (123, 92); -- 0x5C
INSERT INTO "Rel_PID_Variable" VALUES (124, 93); -- 0x5D
INSERT INTO "Rel_PID_Variable" VALUES (125, 94); -- 0x5E
INSERT INTO "Rel_PID_Variable" VALUES (126, 95); -- 0x5F
INSERT INTO "Rel_PID_Variable" VALUES (127, 96); -- 0x60

-- Generic powertrain trouble codes (SAE J2012). (DTC_Id, Make, DTC_Code, DTC_Desc (pt), DTC_Desc_En)
INSERT INTO "DTCs" VALUES (1, 'Generic', 'P0010', 'Circuito do atuador de posição do comando de válvulas "A" (Banco 1)', '"A" Camshaft Position Actuator Circuit (Bank 1)');
INSERT INTO "DTCs" VALUES (2, 'Generic', 'P0011', 'Posição do comando de válvulas "A" - Sincronismo excessivamente adiantado ou desempenho do sistema (Banco 1)', '"A" Camshaft Position - Timing Over-Advanced or System Performance (Bank 1)');
INSERT INTO "DTCs" VALUES (3, 'Generic', 'P0012', 'Posição do comando de válvulas "A" - Sincronismo excessivamente atrasado (Banco 1)', '"A" Camshaft Position - Timing Over-Retarded (Bank 1)');
INSERT INTO "DTCs" VALUES (4, 'Generic', 'P0016', 'Correlação entre posição do virabrequim e posição do comando de válvulas (Banco 1 Sensor A)', 'Crankshaft Position - Camshaft Position Correlation (Bank 1 Sensor A)');
INSERT INTO "DTCs" VALUES (5, 'Generic', 'P0030', 'Circuito de controle do aquecedor do sensor de oxigênio (Banco 1 Sensor 1)', 'HO2S Heater Control Circuit (Bank 1 Sensor 1)');
INSERT INTO "DTCs" VALUES (6, 'Generic', 'P0036', 'Circuito de controle do aquecedor do sensor de oxigênio (Banco 1 Sensor 2)', 'HO2S Heater Control Circuit (Bank 1 Sensor 2)');
INSERT INTO "DTCs" VALUES (7, 'Generic', 'P0100', 'Mau funcionamento do circuito do sensor de massa ou volume de ar', 'Mass or Volume Air Flow Circuit Malfunction');
INSERT INTO "DTCs" VALUES (8, 'Generic', 'P0101', 'Problema de faixa/desempenho do circuito do sensor de massa ou volume de ar', 'Mass or Volume Air Flow Circuit Range/Performance Problem');
INSERT INTO "DTCs" VALUES (9, 'Generic', 'P0102', 'Entrada baixa no circuito do sensor de massa ou volume de ar', 'Mass or Volume Air Flow Circuit Low Input');
INSERT INTO "DTCs" VALUES (10, 'Generic', 'P0103', 'Entrada alta no circuito do sensor de massa ou volume de ar', 'Mass or Volume Air Flow Circuit High Input');
INSERT INTO "DTCs" VALUES (11, 'Generic', 'P0104', 'Circuito do sensor de massa ou volume de ar intermitente', 'Mass or Volume Air Flow Circuit Intermittent');
INSERT INTO "DTCs" VALUES (12, 'Generic', 'P0105', 'Mau funcionamento do circuito de pressão absoluta do coletor/pressão barométrica', 'Manifold Absolute Pressure/Barometric Pressure Circuit Malfunction');
INSERT INTO "DTCs" VALUES (13, 'Generic', 'P0106', 'Problema de faixa/desempenho do circuito de pressão absoluta do coletor/pressão barométrica', 'Manifold Absolute Pressure/Barometric Pressure Circuit Range/Performance Problem');
INSERT INTO "DTCs" VALUES (14, 'Generic', 'P0107', 'Entrada baixa no circuito de pressão absoluta do coletor/pressão barométrica', 'Manifold Absolute Pressure/Barometric Pressure Circuit Low Input');
INSERT INTO "DTCs" VALUES (15, 'Generic', 'P0108', 'Entrada alta no circuito de pressão absoluta do coletor/pressão barométrica', 'Manifold Absolute Pressure/Barometric Pressure Circuit High Input');
INSERT INTO "DTCs" VALUES (16, 'Generic', 'P0109', 'Circuito de pressão absoluta do coletor/pressão barométrica intermitente', 'Manifold Absolute Pressure/Barometric Pressure Circuit Intermittent');
INSERT INTO "DTCs" VALUES (17, 'Generic', 'P0110', 'Mau funcionamento do circuito de temperatura do ar de admissão', 'Intake Air Temperature Circuit Malfunction');
INSERT INTO "DTCs" VALUES (18, 'Generic', 'P0111', 'Problema de faixa/desempenho do circuito de temperatura do ar de admissão', 'Intake Air Temperature Circuit Range/Performance Problem');
INSERT INTO "DTCs" VALUES (19, 'Generic', 'P0112', 'Entrada baixa no circuito de temperatura do ar de admissão', 'Intake Air Temperature Circuit Low Input');
INSERT INTO "DTCs" VALUES (20, 'Generic', 'P0113', 'Entrada alta no circuito de temperatura do ar de admissão', 'Intake Air Temperature Circuit High Input');
INSERT INTO "DTCs" VALUES (21, 'Generic', 'P0114', 'Circuito de temperatura do ar de admissão intermitente', 'Intake Air Temperature Circuit Intermittent');
INSERT INTO "DTCs" VALUES (22, 'Generic', 'P0115', 'Mau funcionamento do circuito de temperatura do líquido de arrefecimento', 'Engine Coolant Temperature Circuit Malfunction');
INSERT INTO "DTCs" VALUES (23, 'Generic', 'P0116', 'Problema de faixa/desempenho do circuito de temperatura do líquido de arrefecimento', 'Engine Coolant Temperature Circuit Range/Performance Problem');
INSERT INTO "DTCs" VALUES (24, 'Generic', 'P0117', 'Entrada baixa no circuito de temperatura do líquido de arrefecimento', 'Engine Coolant Temperature Circuit Low Input');
INSERT INTO "DTCs" VALUES (25, 'Generic', 'P0118', 'Entrada alta no circuito de temperatura do líquido de arrefecimento', 'Engine Coolant Temperature Circuit High Input');
INSERT INTO "DTCs" VALUES (26, 'Generic', 'P0119', 'Circuito de temperatura do líquido de arrefecimento intermitente', 'Engine Coolant Temperature Circuit Intermittent');
INSERT INTO "DTCs" VALUES (27, 'Generic', 'P0120', 'Mau funcionamento do circuito do sensor/interruptor A de posição da borboleta/pedal', 'Throttle/Pedal Position Sensor/Switch A Circuit Malfunction');
INSERT INTO "DTCs" VALUES (28, 'Generic', 'P0121', 'Problema de faixa/desempenho do circuito do sensor/interruptor A de posição da borboleta/pedal', 'Throttle/Pedal Position Sensor/Switch A Circuit Range/Performance Problem');
INSERT INTO "DTCs" VALUES (29, 'Generic', 'P0122', 'Entrada baixa no circuito do sensor/interruptor A de posição da borboleta/pedal', 'Throttle/Pedal Position Sensor/Switch A Circuit Low Input');
INSERT INTO "DTCs" VALUES (30, 'Generic', 'P0123', 'Entrada alta no circuito do sensor/interruptor A de posição da borboleta/pedal', 'Throttle/Pedal Position Sensor/Switch A Circuit High Input');
INSERT INTO "DTCs" VALUES (31, 'Generic', 'P0124', 'Circuito do sensor/interruptor A de posição da borboleta/pedal intermitente', 'Throttle/Pedal Position Sensor/Switch A Circuit Intermittent');
INSERT INTO "DTCs" VALUES (32, 'Generic', 'P0125', 'Temperatura do líquido de arrefecimento insuficiente para o controle de combustível em malha fechada', 'Insufficient Coolant Temperature for Closed Loop Fuel Control');
INSERT INTO "DTCs" VALUES (33, 'Generic', 'P0126', 'Temperatura do líquido de arrefecimento insuficiente para operação estável', 'Insufficient Coolant Temperature for Stable Operation');
INSERT INTO "DTCs" VALUES (34, 'Generic', 'P0127', 'Temperatura do ar de admissão muito alta', 'Intake Air Temperature Too High');
INSERT INTO "DTCs" VALUES (35, 'Generic', 'P0128', 'Termostato (temperatura do líquido de arrefecimento abaixo da temperatura de regulagem do termostato)', 'Coolant Thermostat (Coolant Temperature Below Thermostat Regulating Temperature)');
INSERT INTO "DTCs" VALUES (36, 'Generic', 'P0130', 'Mau funcionamento do circuito do sensor de oxigênio (Banco 1 Sensor 1)', 'O2 Sensor Circuit Malfunction (Bank 1 Sensor 1)');
INSERT INTO "DTCs" VALUES (37, 'Generic', 'P0131', 'Tensão baixa no circuito do sensor de oxigênio (Banco 1 Sensor 1)', 'O2 Sensor Circuit Low Voltage (Bank 1 Sensor 1)');
INSERT INTO "DTCs" VALUES (38, 'Generic', 'P0132', 'Tensão alta no circuito do sensor de oxigênio (Banco 1 Sensor 1)', 'O2 Sensor Circuit High Voltage (Bank 1 Sensor 1)');
INSERT INTO "DTCs" VALUES (39, 'Generic', 'P0133', 'Resposta lenta do circuito do sensor de oxigênio (Banco 1 Sensor 1)', 'O2 Sensor Circuit Slow Response (Bank 1 Sensor 1)');
INSERT INTO "DTCs" VALUES (40, 'Generic', 'P0134', 'Nenhuma atividade detectada no circuito do sensor de oxigênio (Banco 1 Sensor 1)', 'O2 Sensor Circuit No Activity Detected (Bank 1 Sensor 1)');
INSERT INTO "DTCs" VALUES (41, 'Generic', 'P0135', 'Mau funcionamento do circuito do aquecedor do sensor de oxigênio (Banco 1 Sensor 1)', 'O2 Sensor Heater Circuit Malfunction (Bank 1 Sensor 1)');
INSERT INTO "DTCs" VALUES (42, 'Generic', 'P0136', 'Mau funcionamento do circuito do sensor de oxigênio (Banco 1 Sensor 2)', 'O2 Sensor Circuit Malfunction (Bank 1 Sensor 2)');
INSERT INTO "DTCs" VALUES (43, 'Generic', 'P0137', 'Tensão baixa no circuito do sensor de oxigênio (Banco 1 Sensor 2)', 'O2 Sensor Circuit Low Voltage (Bank 1 Sensor 2)');
INSERT INTO "DTCs" VALUES (44, 'Generic', 'P0138', 'Tensão alta no circuito do sensor de oxigênio (Banco 1 Sensor 2)', 'O2 Sensor Circuit High Voltage (Bank 1 Sensor 2)');
INSERT INTO "DTCs" VALUES (45, 'Generic', 'P0139', 'Resposta lenta do circuito do sensor de oxigênio (Banco 1 Sensor 2)', 'O2 Sensor Circuit Slow Response (Bank 1 Sensor 2)');
INSERT INTO "DTCs" VALUES (46, 'Generic', 'P0140', 'Nenhuma atividade detectada no circuito do sensor de oxigênio (Banco 1 Sensor 2)', 'O2 Sensor Circuit No Activity Detected (Bank 1 Sensor 2)');
INSERT INTO "DTCs" VALUES (47, 'Generic', 'P0141', 'Mau funcionamento do circuito do aquecedor do sensor de oxigênio (Banco 1 Sensor 2)', 'O2 Sensor Heater Circuit Malfunction (Bank 1 Sensor 2)');
INSERT INTO "DTCs" VALUES (48, 'Generic', 'P0150', 'Mau funcionamento do circuito do sensor de oxigênio (Banco 2 Sensor 1)', 'O2 Sensor Circuit Malfunction (Bank 2 Sensor 1)');
INSERT INTO "DTCs" VALUES (49, 'Generic', 'P0151', 'Tensão baixa no circuito do sensor de oxigênio (Banco 2 Sensor 1)', 'O2 Sensor Circuit Low Voltage (Bank 2 Sensor 1)');
INSERT INTO "DTCs" VALUES (50, 'Generic', 'P0152', 'Tensão alta no circuito do sensor de oxigênio (Banco 2 Sensor 1)', 'O2 Sensor Circuit High Voltage (Bank 2 Sensor 1)');
INSERT INTO "DTCs" VALUES (51, 'Generic', 'P0153', 'Resposta lenta do circuito do sensor de oxigênio (Banco 2 Sensor 1)', 'O2 Sensor Circuit Slow Response (Bank 2 Sensor 1)');
INSERT INTO "DTCs" VALUES (52, 'Generic', 'P0171', 'Sistema muito pobre (Banco 1)', 'System Too Lean (Bank 1)');
INSERT INTO "DTCs" VALUES (53, 'Generic', 'P0172', 'Sistema muito rico (Banco 1)', 'System Too Rich (Bank 1)');
INSERT INTO "DTCs" VALUES (54, 'Generic', 'P0174', 'Sistema muito pobre (Banco 2)', 'System Too Lean (Bank 2)');
INSERT INTO "DTCs" VALUES (55, 'Generic', 'P0175', 'Sistema muito rico (Banco 2)', 'System Too Rich (Bank 2)');
INSERT INTO "DTCs" VALUES (56, 'Generic', 'P0200', 'Mau funcionamento do circuito dos injetores', 'Injector Circuit Malfunction');
INSERT INTO "DTCs" VALUES (57, 'Generic', 'P0201', 'Mau funcionamento do circuito do injetor - Cilindro 1', 'Injector Circuit Malfunction - Cylinder 1');
INSERT INTO "DTCs" VALUES (58, 'Generic', 'P0202', 'Mau funcionamento do circuito do injetor - Cilindro 2', 'Injector Circuit Malfunction - Cylinder 2');
INSERT INTO "DTCs" VALUES (59, 'Generic', 'P0203', 'Mau funcionamento do circuito do injetor - Cilindro 3', 'Injector Circuit Malfunction - Cylinder 3');
INSERT INTO "DTCs" VALUES (60, 'Generic', 'P0204', 'Mau funcionamento do circuito do injetor - Cilindro 4', 'Injector Circuit Malfunction - Cylinder 4');
INSERT INTO "DTCs" VALUES (61, 'Generic', 'P0217', 'Condição de superaquecimento do motor', 'Engine Overtemperature Condition');
INSERT INTO "DTCs" VALUES (62, 'Generic', 'P0230', 'Mau funcionamento do circuito primário da bomba de combustível', 'Fuel Pump Primary Circuit Malfunction');
INSERT INTO "DTCs" VALUES (63, 'Generic', 'P0300', 'Falha de ignição aleatória/em múltiplos cilindros detectada', 'Random/Multiple Cylinder Misfire Detected');
INSERT INTO "DTCs" VALUES (64, 'Generic', 'P0301', 'Falha de ignição detectada no cilindro 1', 'Cylinder 1 Misfire Detected');
INSERT INTO "DTCs" VALUES (65, 'Generic', 'P0302', 'Falha de ignição detectada no cilindro 2', 'Cylinder 2 Misfire Detected');
INSERT INTO "DTCs" VALUES (66, 'Generic', 'P0303', 'Falha de ignição detectada no cilindro 3', 'Cylinder 3 Misfire Detected');
INSERT INTO "DTCs" VALUES (67, 'Generic', 'P0304', 'Falha de ignição detectada no cilindro 4', 'Cylinder 4 Misfire Detected');
INSERT INTO "DTCs" VALUES (68, 'Generic', 'P0305', 'Falha de ignição detectada no cilindro 5', 'Cylinder 5 Misfire Detected');
INSERT INTO "DTCs" VALUES (69, 'Generic', 'P0306', 'Falha de ignição detectada no cilindro 6', 'Cylinder 6 Misfire Detected');
INSERT INTO "DTCs" VALUES (70, 'Generic', 'P0325', 'Mau funcionamento do circuito do sensor de detonação 1 (Banco 1 ou sensor único)', 'Knock Sensor 1 Circuit Malfunction (Bank 1 or Single Sensor)');
INSERT INTO "DTCs" VALUES (71, 'Generic', 'P0335', 'Mau funcionamento do circuito do sensor A de posição do virabrequim', 'Crankshaft Position Sensor A Circuit Malfunction');
INSERT INTO "DTCs" VALUES (72, 'Generic', 'P0340', 'Mau funcionamento do circuito do sensor de posição do comando de válvulas', 'Camshaft Position Sensor Circuit Malfunction');
INSERT INTO "DTCs" VALUES (73, 'Generic', 'P0351', 'Mau funcionamento do circuito primário/secundário da bobina de ignição A', 'Ignition Coil A Primary/Secondary Circuit Malfunction');
INSERT INTO "DTCs" VALUES (74, 'Generic', 'P0352', 'Mau funcionamento do circuito primário/secundário da bobina de ignição B', 'Ignition Coil B Primary/Secondary Circuit Malfunction');
INSERT INTO "DTCs" VALUES (75, 'Generic', 'P0400', 'Mau funcionamento do fluxo de recirculação dos gases de escape (EGR)', 'Exhaust Gas Recirculation Flow Malfunction');
INSERT INTO "DTCs" VALUES (76, 'Generic', 'P0401', 'Fluxo insuficiente de recirculação dos gases de escape (EGR) detectado', 'Exhaust Gas Recirculation Flow Insufficient Detected');
INSERT INTO "DTCs" VALUES (77, 'Generic', 'P0402', 'Fluxo excessivo de recirculação dos gases de escape (EGR) detectado', 'Exhaust Gas Recirculation Flow Excessive Detected');
INSERT INTO "DTCs" VALUES (78, 'Generic', 'P0410', 'Mau funcionamento do sistema de injeção de ar secundário', 'Secondary Air Injection System Malfunction');
INSERT INTO "DTCs" VALUES (79, 'Generic', 'P0420', 'Eficiência do sistema catalisador abaixo do limite (Banco 1)', 'Catalyst System Efficiency Below Threshold (Bank 1)');
INSERT INTO "DTCs" VALUES (80, 'Generic', 'P0430', 'Eficiência do sistema catalisador abaixo do limite (Banco 2)', 'Catalyst System Efficiency Below Threshold (Bank 2)');
INSERT INTO "DTCs" VALUES (81, 'Generic', 'P0440', 'Mau funcionamento do sistema de controle de emissões evaporativas', 'Evaporative Emission Control System Malfunction');
INSERT INTO "DTCs" VALUES (82, 'Generic', 'P0441', 'Fluxo de purga incorreto no sistema de controle de emissões evaporativas', 'Evaporative Emission Control System Incorrect Purge Flow');
INSERT INTO "DTCs" VALUES (83, 'Generic', 'P0442', 'Vazamento detectado no sistema de controle de emissões evaporativas (vazamento pequeno)', 'Evaporative Emission Control System Leak Detected (small leak)');
INSERT INTO "DTCs" VALUES (84, 'Generic', 'P0443', 'Mau funcionamento do circuito da válvula de purga do sistema de controle de emissões evaporativas', 'Evaporative Emission Control System Purge Control Valve Circuit Malfunction');
INSERT INTO "DTCs" VALUES (85, 'Generic', 'P0446', 'Mau funcionamento do circuito de controle de ventilação do sistema de controle de emissões evaporativas', 'Evaporative Emission Control System Vent Control Circuit Malfunction');
INSERT INTO "DTCs" VALUES (86, 'Generic', 'P0449', 'Mau funcionamento do circuito da válvula/solenoide de ventilação do sistema de controle de emissões evaporativas', 'Evaporative Emission Control System Vent Valve/Solenoid Circuit Malfunction');
INSERT INTO "DTCs" VALUES (87, 'Generic', 'P0450', 'Mau funcionamento do sensor de pressão do sistema de controle de emissões evaporativas', 'Evaporative Emission Control System Pressure Sensor Malfunction');
INSERT INTO "DTCs" VALUES (88, 'Generic', 'P0451', 'Faixa/desempenho do sensor de pressão do sistema de controle de emissões evaporativas', 'Evaporative Emission Control System Pressure Sensor Range/Performance');
INSERT INTO "DTCs" VALUES (89, 'Generic', 'P0452', 'Entrada baixa do sensor de pressão do sistema de controle de emissões evaporativas', 'Evaporative Emission Control System Pressure Sensor Low Input');
INSERT INTO "DTCs" VALUES (90, 'Generic', 'P0453', 'Entrada alta do sensor de pressão do sistema de controle de emissões evaporativas', 'Evaporative Emission Control System Pressure Sensor High Input');
INSERT INTO "DTCs" VALUES (91, 'Generic', 'P0455', 'Vazamento detectado no sistema de controle de emissões evaporativas (vazamento grande)', 'Evaporative Emission Control System Leak Detected (gross leak)');
INSERT INTO "DTCs" VALUES (92, 'Generic', 'P0456', 'Vazamento detectado no sistema de controle de emissões evaporativas (vazamento muito pequeno)', 'Evaporative Emission Control System Leak Detected (very small leak)');
INSERT INTO "DTCs" VALUES (93, 'Generic', 'P0480', 'Mau funcionamento do circuito de controle do eletroventilador 1', 'Cooling Fan 1 Control Circuit Malfunction');
INSERT INTO "DTCs" VALUES (94, 'Generic', 'P0500', 'Mau funcionamento do sensor de velocidade do veículo', 'Vehicle Speed Sensor Malfunction');
INSERT INTO "DTCs" VALUES (95, 'Generic', 'P0505', 'Mau funcionamento do sistema de controle da marcha lenta', 'Idle Control System Malfunction');
INSERT INTO "DTCs" VALUES (96, 'Generic', 'P0506', 'Rotação do sistema de controle da marcha lenta abaixo do esperado', 'Idle Control System RPM Lower Than Expected');
INSERT INTO "DTCs" VALUES (97, 'Generic', 'P0507', 'Rotação do sistema de controle da marcha lenta acima do esperado', 'Idle Control System RPM Higher Than Expected');
INSERT INTO "DTCs" VALUES (98, 'Generic', 'P0562', 'Tensão do sistema baixa', 'System Voltage Low');
INSERT INTO "DTCs" VALUES (99, 'Generic', 'P0563', 'Tensão do sistema alta', 'System Voltage High');
INSERT INTO "DTCs" VALUES (100, 'Generic', 'P0600', 'Mau funcionamento do link de comunicação serial', 'Serial Communication Link Malfunction');
INSERT INTO "DTCs" VALUES (101, 'Generic', 'P0605', 'Erro na memória somente leitura (ROM) do módulo de controle', 'Internal Control Module Read Only Memory (ROM) Error');
INSERT INTO "DTCs" VALUES (102, 'Generic', 'P0700', 'Mau funcionamento do sistema de controle da transmissão', 'Transmission Control System Malfunction');
INSERT INTO "DTCs" VALUES (103, 'Generic', 'P0705', 'Mau funcionamento do circuito do sensor de faixa da transmissão (entrada PRNDL)', 'Transmission Range Sensor Circuit Malfunction (PRNDL Input)');
INSERT INTO "DTCs" VALUES (104, 'Generic', 'P0715', 'Mau funcionamento do circuito do sensor de velocidade de entrada/turbina', 'Input/Turbine Speed Sensor Circuit Malfunction');

COMMIT;
