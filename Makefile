# make          builds the Rules Editor, InstallerHelper, its setup-host example, the tests and the
#               native stand-ins in stubs/, all into build/ (the tests into tests/bin/)
# make test     builds, then runs the tests
# make start    builds, then starts the editor on the stand-in store (under Xvfb without a display)
# make install / make uninstall   play the setup host's install / uninstall of InstallerHelper
BUILD = $(CURDIR)/build
PACKAGES = $(shell dotnet nuget locals global-packages --list | sed -n 's/^global-packages: //p')
# The store that the AHDA stand-in keeps.
AHDA_STORE ?= $(BUILD)/rules.xml
# The editor joins paths with backslashes, Mono finds the kernel32 stand-in only when it is
# preloaded, and FormAbout starts the browser stand-in from the PATH.
RUN = MONO_IOMAP=all LD_PRELOAD=$(BUILD)/libkernel32.so AHDA_STORE=$(AHDA_STORE) PATH=$(CURDIR)/stubs:$$PATH
# Windows' key for the browser's folder, in Mono's registry (run as root).
IEXPLORE_KEY = /etc/mono/registry/ClassesRoot/clsid/{0002df01-0000-0000-c000-000000000046}/localserver32

all: $(BUILD)/libAHDA.so $(BUILD)/libkernel32.so $(BUILD)/libuser32.so
	dotnet build tests/Tests.csproj

$(BUILD)/lib%.so: stubs/%.c
	mkdir -p $(BUILD)
	gcc -shared -fPIC -Wall -O2 -o $@ $<

# PathHelper reads SystemRoot once, so the tests' system folder is set for the whole run.
test: all registry
	@rm -f $(BUILD)/results.xml; cd tests/bin && xvfb-run -a env $(RUN) LD_LIBRARY_PATH=$(BUILD) SystemRoot=$(CURDIR)/tests/bin/Windows \
		mono $(PACKAGES)/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe Tests.dll -noshadow -xml $(BUILD)/results.xml; \
	status=$$?; \
	python3 -c "import xml.etree.ElementTree as T; a = T.parse('$(BUILD)/results.xml').getroot().find('assembly'); print(a.get('passed') + ' passed, ' + a.get('failed') + ' failed')"; \
	exit $$status

registry:
	mkdir -p '$(IEXPLORE_KEY)'
	echo '<values><value name="" type="string">$(CURDIR)/stubs/iexplore.exe</value></values>' > '$(IEXPLORE_KEY)/values.xml'

start install uninstall: all registry
	cd $(BUILD) && if [ -z "$$DISPLAY" ]; then XVFB="xvfb-run -a -s '-screen 0 1280x1024x24'"; fi; \
	eval $$XVFB env $(RUN) mono $(if $(filter start,$@),RulesEditor.exe,SetupHost.exe $@)

.PHONY: all test registry start install uninstall
