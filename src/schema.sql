create table visitor(id integer primary key autoincrement, year text, month text, day text, visitorname text, interviewee text, come_time text, leave_time text);
create table House(CLIENT_NAME text);
insert into House values('张三'), ('李四'), ('O''Neil');
insert into visitor(year, month, day, visitorname, interviewee, come_time, leave_time) values
('2026', '12', '01', '赵一', '张三', '09:00', '10:00'),
('2026', '12', '02', '钱二', '张三', '10:00', '11:00'),
('2026', '12', '03', '孙三', '李四', '11:00', '12:00'),
('2026', '12', '04', '周四', '张三', '13:00', '14:00'),
('2026', '12', '05', '吴五', 'O''Neil', '14:00', '15:00'),
('2026', '12', '06', '郑六', '张三', '15:00', '16:00'),
('2026', '12', '07', '王七', '张三', '16:00', '17:00'),
('2026', '12', '08', '冯八', 'O''Neil', '17:00', '18:00');
