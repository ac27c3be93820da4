MCS = mcs -t:library -r:Mono.Data.Sqlite -r:System.Data
SERVE = fastcgi-mono-server4 /applications=/:src /socket=tcp:127.0.0.1:9000 & echo $$! > fastcgi.pid; \
	nginx -p $(CURDIR) -c nginx.conf -e stderr

install:
	apt-get update
	apt-get install -y mono-fastcgi-server4 nginx-light libmono-sqlite4.0-cil libgdiplus fonts-dejavu-core \
		nunit-console libnunit-cil-dev sqlite3 curl

build: src/bin/QuasaLia.dll src/App_Data/WA.db

src/bin/QuasaLia.dll: lib/*.cs
	mkdir -p src/bin && $(MCS) -out:$@ $^

src/App_Data/WA.db:
	mkdir -p src/App_Data && sqlite3 $@ < schema.sql

test: build
	$(MCS) -pkg:nunit -r:System.Net.Http -out:tests/Tests.dll tests/Tests.cs lib/*.cs
	$(SERVE) & for i in $$(seq 60); do curl -sf 127.0.0.1:8080/Account/LoginFromBack.aspx && break; sleep 2; done >/dev/null; \
	cd tests && nunit-console -nologo -noresult Tests.dll; r=$$?; kill $$(cat ../*.pid); exit $$r

run: build
	$(SERVE)
